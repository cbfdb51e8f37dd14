using JalteLor;
using Microsoft.Surface.Presentation.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;


namespace JalteLor {
    /// <summary>
    /// ControlPreviewList
    /// </summary>
    public partial class ControlPreviewList : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 25 "..\..\..\..\ControlPreviewList.xaml"
        internal System.Windows.Controls.Grid bottomGrid;
        
        #line default
        #line hidden
        
        
        #line 28 "..\..\..\..\ControlPreviewList.xaml"
        internal Microsoft.Surface.Presentation.Controls.SurfaceScrollViewer sfScrollView;
        
        #line default
        #line hidden
        
        
        #line 29 "..\..\..\..\ControlPreviewList.xaml"
        internal System.Windows.Controls.Canvas leftCanvas;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/JalteLor;component/controlpreviewlist.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\ControlPreviewList.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.bottomGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 2:
            this.sfScrollView = ((Microsoft.Surface.Presentation.Controls.SurfaceScrollViewer)(target));
            return;
            case 3:
            this.leftCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
