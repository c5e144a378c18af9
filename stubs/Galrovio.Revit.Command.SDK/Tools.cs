// Stand-in for the Galrovio platform's tools (Braletor.Galrovio.Tools): the service container, the dispatcher,
// the log, JSON storage and small extensions. Written for this plug-in from what it calls; not the maker's code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Braletor.Galrovio.Core.Folders;
using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Core.Services;
using Braletor.Galrovio.Tools.Interfaces;
using Braletor.Galrovio.Tools.IoC.Extensions;
using Newtonsoft.Json;

namespace Braletor.Galrovio.Tools.Basic
{
    public class MessageDialogData
    {
        public MessageDialogData(string title, string message, IntPtr ownerHandle)
        {
            Title = title;
            Message = message;
            OwnerHandle = ownerHandle;
        }

        public string Title { get; }
        public string Message { get; }
        public IntPtr OwnerHandle { get; }
        public bool ShowCancelButton { get; set; } = true;
        public string CancelButtonText { get; set; } = "取消";
    }
}

namespace Braletor.Galrovio.Tools.Interfaces
{
    public interface IDispatcherService
    {
        void DispatcherInvoke(Action action);
    }

    public interface IIoCContainer
    {
        T GetService<T>() where T : class;
        void Register(Type serviceType, object instance);
    }
}

namespace Braletor.Galrovio.Tools.IoC
{
    /// <summary>The one container that the platform's classes share, holding the platform's services.</summary>
    public class IoCContainer : IIoCContainer
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static IIoCContainer Default { get; } = new IoCContainer()
                                                       .Singleton<IViewService>(new ViewService())
                                                       .Singleton<IDispatcherService>(new DispatcherService())
                                                       .Singleton<IModulesClickRecordService>(new ModulesClickRecordService());

        public T GetService<T>() where T : class => _services.TryGetValue(typeof(T), out var service) ? (T)service : null;

        public void Register(Type serviceType, object instance) => _services[serviceType] = instance;
    }

    /// <summary>Runs actions on the thread that created it, the UI thread.</summary>
    public class DispatcherService : IDispatcherService
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public void DispatcherInvoke(Action action) => _dispatcher.Invoke(action);
    }
}

namespace Braletor.Galrovio.Tools.IoC.Extensions
{
    public static class IoCContainerExtensions
    {
        public static IIoCContainer Singleton<T>(this IIoCContainer container, T instance)
        {
            container.Register(typeof(T), instance);
            return container;
        }
    }
}

namespace Braletor.Galrovio.Tools.Logger
{
    /// <summary>Writes the log into the data folder, logs/galrovio.log.</summary>
    public class LogBroadcaster
    {
        private readonly object _fileLock = new object();

        public static LogBroadcaster Broadcaster { get; } = new LogBroadcaster();

        public void Error(string message) => Write("ERROR", message);
        public void Info(string message) => Write("INFO", message);

        private void Write(string level, string message)
        {
            var folder = Path.Combine(ContentFolder.Default.RootPath, "logs");
            lock (_fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "galrovio.log"), $"{DateTime.Now:O} {level} {message}{Environment.NewLine}");
            }
        }
    }
}

namespace Braletor.Galrovio.Tools.Storage
{
    public class JsonFileStorage<T> where T : class
    {
        private readonly string _path;
        private readonly JsonSerializerSettings _settings;

        public JsonFileStorage(string path, JsonSerializerSettings settings)
        {
            _path = path;
            _settings = settings;
        }

        /// <summary>The stored value, or null when nothing is stored.</summary>
        public T Read() => File.Exists(_path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(_path), _settings) : null;

        public void Store(T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(value, Formatting.Indented, _settings));
        }
    }
}

namespace Braletor.Galrovio.Tools.Extensions
{
    public static class ImageExtensions
    {
        public static Image Resize(this Image image, Size size) => new Bitmap(image, size);

        public static ImageSource AsImageSource(this Image image, double dpiX, double dpiY)
        {
            using (var bitmap = new Bitmap(image))
            using (var stream = new MemoryStream())
            {
                bitmap.SetResolution((float)dpiX, (float)dpiY);
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }

    public static class ReflectionExtensions
    {
        public static T InvokeNonPublicStaticMethod<T>(this Type type, string name, params object[] args) =>
            (T)type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);

        public static T InvokeNonPublicMethod<T>(this object instance, string name, params object[] args) =>
            (T)instance.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(instance, args);
    }
}
