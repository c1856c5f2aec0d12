// Stand-in for Xamarin.CommunityToolkit's EventToCommandBehavior, as LoginPage and LoginPageLS use
// it (EventName="Focused", Command bound to the page's view model): it takes the view's
// BindingContext, subscribes to the named event by reflection and executes the command.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Unlike the Community Toolkit behaviour, this stub has no CommandParameter or
    /// EventArgsConverter, so the command always receives null.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        View vue;
        EventInfo evenement;
        Delegate gestionnaire;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            vue = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnContexte;
            evenement = bindable.GetType().GetEvent(EventName);
            gestionnaire = Delegate.CreateDelegate(evenement.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetMethod(nameof(OnEvenement), BindingFlags.NonPublic | BindingFlags.Instance));
            evenement.AddEventHandler(bindable, gestionnaire);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            evenement.RemoveEventHandler(bindable, gestionnaire);
            bindable.BindingContextChanged -= OnContexte;
            base.OnDetachingFrom(bindable);
        }

        void OnContexte(object sender, EventArgs e) => BindingContext = vue.BindingContext;

        void OnEvenement(object sender, EventArgs e)
        {
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }
    }
}
