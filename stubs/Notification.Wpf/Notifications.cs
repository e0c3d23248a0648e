// Stand-in for the Notification.Wpf package, which is not served here: NotificationManager.Show
// and a NotificationArea control, only as far as the project's files use them. An area registers
// itself by its Name when loaded and shows each message for a few seconds.
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Notification.Wpf.Controls;

namespace Notification.Wpf
{
    public enum NotificationType { None, Information, Success, Warning, Error, Notification }

    public class NotificationManager
    {
        public void Show(string message, NotificationType type, string areaName)
        {
            // With no area name, or a name that no loaded area holds, this stub drops the message;
            // the package instead shows it in its own overlay window.
            if (areaName != null && NotificationArea.Areas.TryGetValue(areaName, out var area))
                area.Dispatcher.InvokeAsync(() => area.Add(message, type));
        }
    }
}

namespace Notification.Wpf.Controls
{
    public class NotificationArea : Decorator
    {
        internal static readonly ConcurrentDictionary<string, NotificationArea> Areas = new();
        private readonly StackPanel _panel = new()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom,
        };

        public NotificationArea()
        {
            Child = _panel;
            Loaded += (_, _) => { if (!string.IsNullOrEmpty(Name)) Areas[Name] = this; };
            Unloaded += (_, _) => { if (!string.IsNullOrEmpty(Name)) Areas.TryRemove(new(Name, this)); };
        }

        internal void Add(string message, NotificationType type)
        {
            var color = type switch
            {
                NotificationType.Success => Color.FromRgb(0x2E, 0x7D, 0x32),
                NotificationType.Warning => Color.FromRgb(0xEF, 0x6C, 0x00),
                NotificationType.Error => Color.FromRgb(0xC6, 0x28, 0x28),
                _ => Color.FromRgb(0x37, 0x47, 0x4F),
            };
            var item = new Border
            {
                Background = new SolidColorBrush(color),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(12, 8, 12, 8),
                Margin = new Thickness(8),
                MaxWidth = 360,
                Child = new TextBlock { Text = message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap },
            };
            _panel.Children.Add(item);
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            timer.Tick += (_, _) => { timer.Stop(); _panel.Children.Remove(item); };
            timer.Start();
        }
    }
}
