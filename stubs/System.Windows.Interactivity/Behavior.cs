// Replaces System.Windows.Interactivity.Behavior / Behavior<T> of the Blend SDK (System.Windows.Interactivity.dll):
// a piece of behaviour that is attached to one element and hooks its events while attached.
using System;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>The element this behaviour is attached to, or null.</summary>
        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        /// <summary>Attaches the behaviour to an element of the type it works on and calls OnAttached.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException("The behavior cannot be attached to " + dependencyObject.GetType().Name + ".");
            }
            associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>Calls OnDetaching and releases the element.</summary>
        public void Detach()
        {
            if (associatedObject == null)
            {
                return;
            }
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        /// <summary>The element this behaviour is attached to, typed.</summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
