using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DALSALIN.Mobile.Host;
using DALSALIN.Mobile.Utilities;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xunit;

namespace DALSALIN.Mobile.Tests
{
    /// <summary>Tests that share SimpleIoc and the App run one after another, on a host set up once.</summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    public class AppFixture
    {
        public AppFixture()
        {
            Environment.SetEnvironmentVariable("DALSALIN_API_HOST", "localhost:5443");
            // The host keeps downloaded bills in the temp folder: one of this checkout's own, so that test runs of other checkouts don't delete them.
            Environment.SetEnvironmentVariable("TMPDIR", System.IO.Directory.CreateDirectory(System.IO.Path.Combine(AppContext.BaseDirectory, "tmp")).FullName);
            DesktopHost.Init();
            DesktopHost.Run(() => Application.Current ?? new App());
        }

        /// <summary>
        /// Starts the app as a new process of it would: no view model, service or page of an earlier start is left,
        /// while what the phone keeps (settings, secure storage) stays. Waits for the first page it lands on.
        /// </summary>
        public static async Task<Page> StartAsync()
        {
            OnMain(() => TimerManager.TimerManagerInstance.StopTimerActivities());
            OnMain(DropEarlierSubscriptions);
            SimpleIoc.Default.Reset();
            foreach (var field in new[] { (typeof(App), "_locator"), (typeof(App), "outagesPage"), (typeof(App), "sitecoreContent"), (typeof(TimerManager), "timerManagerInstance"), (typeof(Models.ApplicationDraftsHandler), "instance") })
                field.Item1.GetField(field.Item2, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // AppSession's statics as a new process has them: its lists empty, the rest unset.
            foreach (var field in typeof(AppSession).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                field.SetValue(null, field.FieldType.IsValueType || (field.FieldType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(field.FieldType))
                    ? Activator.CreateInstance(field.FieldType) : null);
            var app = DesktopHost.Start();
            for (var i = 0; i < 300; i++)
            {
                var page = DesktopHost.Run(() => (app.MainPage as NavigationPage)?.CurrentPage);
                if (page != null) return page;
                await Task.Delay(100);
            }
            throw new TimeoutException("the app showed no page");
        }

        /// <summary>
        /// MessagingCenter is static: the view models and pages of an earlier start would still get (and answer) its
        /// messages, e.g. each earlier HomeViewModel taking up every "SelectedAccountChanged". The app's subscribers go;
        /// the host's and a test's own stay.
        /// </summary>
        internal static void DropEarlierSubscriptions()
        {
            var subscriptions = (System.Collections.IDictionary)typeof(MessagingCenter)
                .GetField("_subscriptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MessagingCenter.Instance);
            foreach (System.Collections.IList list in subscriptions.Values)
                for (var i = list.Count - 1; i >= 0; i--)
                    if (((WeakReference)list[i].GetType().GetProperty("Subscriber").GetValue(list[i])).Target?.GetType().Assembly == typeof(App).Assembly)
                        list.RemoveAt(i);
        }

        /// <summary>A new view model as SimpleIoc builds it, with the given fakes in place of the matching parameters.</summary>
        public static T Make<T>(params object[] fakes)
        {
            var ctor = typeof(T).GetConstructors().Single();
            return (T)ctor.Invoke(ctor.GetParameters()
                .Select(p => fakes.FirstOrDefault(p.ParameterType.IsInstanceOfType) ?? SimpleIoc.Default.GetInstance(p.ParameterType))
                .ToArray());
        }

        /// <summary>A new view model as SimpleIoc builds it: not the one a page of an earlier start, maybe still running, holds.</summary>
        public static T Fresh<T>() => Make<T>();

        /// <summary>The field's state after its rules ran: valid, or showing the expected message first.</summary>
        public static void Check<T>(Validations.ValidatableObject<T> field, string expectedError)
        {
            Assert.Equal(expectedError == null, field.IsValid);
            Assert.Equal(expectedError, field.Errors.FirstOrDefault());
        }

        public static void OnMain(Action work) => DesktopHost.Run(() => { work(); return 0; });

        public static Task OnMain(Func<Task> work) => DesktopHost.RunAsync(async () => { await work(); return 0; });
    }

    /// <summary>Records the calls made on T (first argument of each) and answers them with Answer.</summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        public List<object> Calls { get; } = new List<object>();

        public Func<object> Answer { get; set; } = () => null;

        public T Object => this as T;

        public static Fake<T> New(Func<object> answer = null)
        {
            var fake = (Fake<T>)(object)Create<T, Fake<T>>();
            fake.Answer = answer ?? fake.Answer;
            return fake;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(args.FirstOrDefault());
            var result = Answer();
            var type = method.ReturnType;
            if (type == typeof(Task)) return Task.CompletedTask;
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Task<>)) return result;
            var value = type.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(value)
                .Invoke(null, new[] { result ?? (value.IsValueType ? Activator.CreateInstance(value) : null) });
        }
    }
}
