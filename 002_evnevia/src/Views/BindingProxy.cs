/*
 * A Freezable holding one Data dependency property; as a Freezable it can take on an inherited
 * data context, so bindings outside the visual tree can reach that data.
 */
using System.Windows;

namespace evnevia.Views
{
    public class BindingProxy : Freezable
    {
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));
    }
}
