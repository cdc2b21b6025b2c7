/*
 * Connects an event of a view, chosen by name at run time, to an ICommand. On attach it copies the
 * view's binding context, follows changes to that context, and uses reflection to hook a delegate
 * built from OnEvent onto the event. Changing EventName while attached unhooks the old event and
 * hooks the new one. Detaching unhooks the event before clearing the view reference. A single
 * handler is held in eventHandler at any one time.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace DALSALIN.Mobile.Behaviors.EventToCommand
{
    /// <summary>
    /// Runs Command when the named event of the attached view is raised. The command gets
    /// CommandParameter, or the event args when no parameter is set.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        /// <summary>
        /// Changes go to OnEventNameChanged, which does nothing before attach, so XAML may set the
        /// name before the behavior is attached.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
            propertyChanged: (bindable, oldVal, newVal) => ((EventToCommandBehavior)bindable).OnEventNameChanged((string)oldVal, (string)newVal));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// This field is null before attach and after detach. RegisterEvent, DeregisterEvent and
        /// OnEventNameChanged all return early while it is null.
        /// </summary>
        private View associatedObject;
        /// <summary>
        /// The exact delegate instance passed to AddEventHandler, kept so that RemoveEventHandler
        /// can remove that same instance.
        /// </summary>
        private Delegate eventHandler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            // Behaviors do not inherit the binding context, so Command bindings follow the view's.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // An EventName that does not exist on the view's type makes attach throw an
            // ArgumentException.
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The handler has to be removed before associatedObject is cleared, because
            // DeregisterEvent returns without doing anything once it is null.
            DeregisterEvent(EventName);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            BindingContext = null;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject?.BindingContext;
        }

        private void OnEventNameChanged(string oldName, string newName)
        {
            if (associatedObject == null)
                return;

            DeregisterEvent(oldName);
            RegisterEvent(newName);
        }

        private void RegisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || associatedObject == null)
                return;

            // GetRuntimeEvent searches the view's actual runtime type, so events declared on
            // subclasses such as Entry are found.
            var eventInfo = associatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
                throw new ArgumentException($"{nameof(EventToCommandBehavior)}: can't register the '{name}' event.");

            var methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent takes (object, object). CreateDelegate fits it to the event's own handler
            // type, for example EventHandler<TextChangedEventArgs>, because reference-type
            // parameters may be wider than the delegate's parameters.
            eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(associatedObject, eventHandler);
        }

        private void DeregisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || associatedObject == null || eventHandler == null)
                return;

            associatedObject.GetType().GetRuntimeEvent(name)?.RemoveEventHandler(associatedObject, eventHandler);
            eventHandler = null;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            // For example, with no CommandParameter set, a TextChanged event passes its
            // TextChangedEventArgs to CanExecute and Execute.
            var parameter = CommandParameter ?? eventArgs;
            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
