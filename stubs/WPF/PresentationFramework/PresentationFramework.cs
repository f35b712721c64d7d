// Stand-in for WPF's PresentationFramework under Mono (see PresentationFramework.csproj): the
// application object that ValleLin's start creates and the window members it touches. A window is
// not drawn: Show only marks it visible, Close raises Closed as the real one does.
using System.ComponentModel;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum ShutdownMode
    {
        OnLastWindowClose,
        OnMainWindowClose,
        OnExplicitShutdown
    }

    public delegate void ExitEventHandler(object sender, ExitEventArgs e);

    public class ExitEventArgs : EventArgs
    {
        public int ApplicationExitCode { get; set; }
    }

    public delegate void SessionEndingCancelEventHandler(object sender, SessionEndingCancelEventArgs e);

    public class SessionEndingCancelEventArgs : CancelEventArgs
    {
    }

    /// <summary>
    /// One per process, as in WPF: Current is the first one created; Shutdown raises Exit.
    /// </summary>
    public class Application
    {
        public Application()
        {
            if (Current == null)
                Current = this;
        }

        public static Application Current { get; private set; }

        public ShutdownMode ShutdownMode { get; set; }

        public event ExitEventHandler Exit;

        public event SessionEndingCancelEventHandler SessionEnding;

        public void Shutdown()
        {
            Exit?.Invoke(this, new ExitEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;

        public event DependencyPropertyChangedEventHandler DataContextChanged;

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                object old = _dataContext;
                _dataContext = value;
                DataContextChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(null, old, value));
            }
        }
    }

    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }

    public enum SizeToContent
    {
        Manual,
        Width,
        Height,
        WidthAndHeight
    }

    public class Window : FrameworkElement
    {
        public event EventHandler Closed;

        public string Title { get; set; }

        public Media.ImageSource Icon { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            Visibility = Visibility.Hidden;
        }

        public void Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// Shown through the WinForms message box, which runs here.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText, caption, (Forms.MessageBoxButtons)button, (Forms.MessageBoxIcon)icon);
        }
    }
}
