/*
 * Defines an attached string property, empty by default, that a PasswordBox can carry so its
 * password is held in a dependency property; only a setter is offered.
 */
using System.Windows;
using System.Windows.Controls;

namespace Album.UI
{
    /// <summary>
    /// 密码框附加属性：保存当前密码，供绑定使用
    /// </summary>
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty MyPasswordProperty =
            DependencyProperty.RegisterAttached("MyPassword", typeof(string), typeof(PasswordBoxHelper), new PropertyMetadata(""));

        public static void SetMyPassword(PasswordBox passwordBox, string value)
        {
            passwordBox.SetValue(MyPasswordProperty, value);
        }
    }
}
