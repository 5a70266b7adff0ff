/*
 * A two-button chooser that turns each click into its own bubbling routed event, StickSelected or
 * ThrottleSelected, so a containing element can react without holding the buttons. It keeps no
 * state beyond the title text and the button captions, which the constructor sets in upper case.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProFlightCombat.Rhino.Pages
{
    /// <summary>
    /// Lets the user pick the stick or the throttle; the page shows that part's screen.
    /// </summary>
    public partial class SelectDevice : UserControl
    {
        /// <summary>
        /// Bubbling lets a handler on any ancestor catch these events. The CLR events below only
        /// wrap AddHandler and RemoveHandler on these identifiers.
        /// </summary>
        public static readonly RoutedEvent StickSelectedEvent = EventManager.RegisterRoutedEvent("StickSelected",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectDevice));
        public static readonly RoutedEvent ThrottleSelectedEvent = EventManager.RegisterRoutedEvent("ThrottleSelected",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectDevice));

        public event RoutedEventHandler StickSelected
        {
            add { AddHandler(StickSelectedEvent, value); }
            remove { RemoveHandler(StickSelectedEvent, value); }
        }

        public event RoutedEventHandler ThrottleSelected
        {
            add { AddHandler(ThrottleSelectedEvent, value); }
            remove { RemoveHandler(ThrottleSelectedEvent, value); }
        }

        public string Title
        {
            // The cast means any label content other than a string or null makes the getter throw.
            get { return (string)w_title.Content; }
            set { w_title.Content = value; }
        }

        public SelectDevice()
        {
            InitializeComponent();
            w_stickButton.Content = Localize.Stick.ToUpper();
            w_throttleButton.Content = Localize.Throttle.ToUpper();
        }

        void Event_StickButton_Click( Object sender, RoutedEventArgs e )
        {
            RaiseEvent(new RoutedEventArgs(StickSelectedEvent));
        }

        void Event_ThrottleButton_Click( Object sender, RoutedEventArgs e )
        {
            RaiseEvent(new RoutedEventArgs(ThrottleSelectedEvent));
        }
    }
}
