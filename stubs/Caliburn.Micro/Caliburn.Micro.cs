// Stand-in for Caliburn.Micro 3 (not served here; Caliburn.Micro.Core 5 has another API). Only the
// members PelneRia calls: change notification, view-aware screens, the event aggregator, IoC, the
// UI-thread helpers and a window manager that finds a view by its view-model's name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyOfPropertyChange(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }

    public class ViewAware : PropertyChangedBase
    {
        internal object View;

        public object GetView()
        {
            return View;
        }
    }

    /// <summary>
    /// Screen adds nothing here, unlike Caliburn.Micro's Screen, which carries a display name and
    /// activation, deactivation and closing.
    /// </summary>
    public class Screen : ViewAware
    {
    }

    public interface IHandle<TMessage>
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Publish(object message, Action<System.Action> marshal);
    }

    /// <summary>
    /// Hands a message to every subscriber that handles its type, in the order they subscribed.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        /// <summary>
        /// Subscribers are held by strong references and never removed in this stub, unlike
        /// Caliburn.Micro, whose aggregator keeps weak references and drops handlers of collected
        /// subscribers.
        /// </summary>
        private readonly List<object> subscribers = new List<object>();

        public void Subscribe(object subscriber)
        {
            lock (subscribers)
            {
                if (!subscribers.Contains(subscriber))
                {
                    subscribers.Add(subscriber);
                }
            }
        }

        public void Publish(object message, Action<System.Action> marshal)
        {
            object[] targets;
            lock (subscribers)
            {
                targets = subscribers.ToArray();
            }
            marshal(() =>
            {
                foreach (object target in targets)
                {
                    foreach (Type handler in target.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)))
                    {
                        if (handler.GetGenericArguments()[0].IsInstanceOfType(message))
                        {
                            handler.GetMethod("Handle").Invoke(target, new[] { message });
                        }
                    }
                }
            });
        }
    }

    public static class IoC
    {
        /// <summary>
        /// Set by the application: gives the instance of a type, or of a key.
        /// </summary>
        public static Func<Type, string, object> GetInstance;

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    public static class Execute
    {
        private static Dispatcher UIDispatcher => Application.Current?.Dispatcher;

        public static void OnUIThread(System.Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static Task OnUIThreadAsync(System.Action action)
        {
            Dispatcher dispatcher = UIDispatcher;
            if (dispatcher == null)
            {
                action();
                return Task.CompletedTask;
            }
            return dispatcher.InvokeAsync(action).Task;
        }
    }

    public interface IWindowManager
    {
        void ShowWindow(object rootModel);

        bool? ShowDialog(object rootModel);
    }

    /// <summary>
    /// Shows the view of a view-model: X.ViewModels.NameViewModel is shown by the window
    /// X.Views.NameView, whose DataContext is the view-model.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel).Show();
        }

        public bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel).ShowDialog();
        }

        /// <summary>
        /// The view is found only by this name swap and given the view-model as DataContext.
        /// Caliburn.Micro instead goes through ViewLocator and ViewModelBinder, which also bind
        /// named controls and actions by convention.
        /// </summary>
        private static Window CreateWindow(object rootModel)
        {
            Type modelType = rootModel.GetType();
            string viewName = modelType.FullName.Replace(".ViewModels.", ".Views.");
            viewName = viewName.Substring(0, viewName.Length - "Model".Length);
            Type viewType = modelType.Assembly.GetType(viewName, true);
            Window window = (Window)Activator.CreateInstance(viewType);
            window.DataContext = rootModel;
            if (rootModel is ViewAware viewAware)
            {
                viewAware.View = window;
            }
            return window;
        }
    }
}
