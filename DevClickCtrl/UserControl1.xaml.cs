/*
 * Shows a device tile with a name, description and picture, and raises a bubbling Click routed
 * event on a left mouse press or on Return in its KeyDown handler. The product name goes through a
 * dependency property whose change callback raises PropertyChanged and writes the upper-cased name
 * into devname, while the description and image are plain properties that write straight to their
 * elements. Focus changes and mouse enter or leave swap the background between two relative SVG
 * sources, and mouse enter or leave also switch the cursor between hand and arrow.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

// Для работы с файлами

using System.Windows.Input;

namespace DevClickCtrl
{
    /// <summary>
    /// Логика взаимодействия для UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The change callback runs when the value goes through the dependency-property system
        /// (XAML, binding, style, SetValue or the CLR ProductName setter). The ""
        /// default does not fire it, so the constructor's text stays.
        /// </summary>
        public static readonly DependencyProperty ProductNameProperty = DependencyProperty.Register("ProductName", typeof(string), typeof(UserControl1), new PropertyMetadata("", new PropertyChangedCallback(OnProductNameChanged)));

        // Картинка устройства
        private ImageSource devimagesource = null;

        // Назване устройства
        private string devproductname = "VIPER ULTIMATE";

        // Описание устройства
        private string _description = null;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers this call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        /// <summary>
        /// Handlers are kept by the routed-event system under ClickEvent rather than in a field, so
        /// an ancestor listening for the same event also receives clicks bubbling up from this
        /// control.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(UserControl1.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        void OnClick()
        {
            RaiseClickEvent();
        }

        /// <summary>
        /// With the bubble strategy, handlers on this control run first, then the event travels up
        /// through parent elements until one marks it handled.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserControl1));

        // Конструктор контроллера
        public UserControl1()
        {
            // InitializeComponent creates the named elements from the XAML, so devname and the
            // other elements are null before it runs and any code touching them must follow it.
            InitializeComponent();
            devname.Text = devproductname.ToUpper();
        }

        public string ProductName
        {
            get { return devproductname; }
            set
            {
                // The value goes through the dependency-property system, so bindings and
                // PropertyChanged follow and the callback shows it upper-cased. The getter still
                // returns the value as given, which callers compare with the resource names.
                SetValue(ProductNameProperty, value);
                // SetValue runs the change callback first, which stores the upper-cased name, and
                // this line then overwrites the field. Setting "Viper" here leaves the getter at
                // "Viper" and the text at "VIPER". A value set by XAML or a binding skips this
                // line, so the getter then returns "VIPER". Setting an equal value again fires no
                // callback, and only this line runs.
                devproductname = value;
            }
        }

        /// <summary>
        /// Dependency-property metadata needs a static callback, so this one forwards to the
        /// instance for the notification and the text update.
        /// </summary>
        private static void OnProductNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UserControl1).OnPropertyChanged("ProductName");
            (d as UserControl1).OnProductNameChanged(e);
        }

        private static void OnDevImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UserControl1).OnPropertyChanged("DevImageSource");
            (d as UserControl1).OnDevImageSourceChanged(e);
        }

        private void OnProductNameChanged(DependencyPropertyChangedEventArgs e)
        {
            // A null new value clears the name.
            devproductname = e.NewValue?.ToString().ToUpper();
            devname.Text = e.NewValue?.ToString().ToUpper();
        }

        private void OnDevImageSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            devimage.Source = (ImageSource)e.NewValue;
        }

        /// <summary>
        /// The setter writes the image element directly and raises no PropertyChanged.
        /// </summary>
        public ImageSource DevImageSource {
            get { return devimagesource; }
            set {
                devimagesource = value;
                devimage.Source = devimagesource;
            }
        }

        public string Description {
            get { return _description; }
            // The field keeps the value as given while the label shows it upper-cased: "Gaming
            // mouse" is returned unchanged and displayed as "GAMING MOUSE".
            set {
                _description = value;
                // Setting null clears the description.
                lb_description.Text = _description?.ToUpper();
            }
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Click fires on the press, not the release, and before the base handling runs.
            OnClick();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Whichever focus or mouse event comes last decides the background, so moving the
            // mouse away shows the plain background even while the control keeps focus.
            backgroundpic.Source = new Uri("focus_devpicbackground.svg", UriKind.Relative);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            backgroundpic.Source = new Uri("devpicbackground.svg", UriKind.Relative);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            backgroundpic.Source = new Uri("focus_devpicbackground.svg", UriKind.Relative);

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            backgroundpic.Source = new Uri("devpicbackground.svg", UriKind.Relative);

            base.OnMouseLeave(e);
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return raises Click, and e.Handled is left unset, so the key event keeps
            // routing.
            if (e.Key == Key.Return)
            {
                OnClick();
            }
        }
    }
}
