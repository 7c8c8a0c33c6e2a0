// Stand-in for the MEFedMVVM library (not served here): the members that the trade bar parts
// call, on the framework's MEF.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;

namespace MEFedMVVM.Common
{
    public static class Designer
    {
        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}

namespace MEFedMVVM.ViewModelLocator
{
    public enum ServiceType
    {
        Runtime,
        DesignTime,
        Both
    }

    /// <summary>
    /// Exports a service under the contract of the interface it provides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportServiceAttribute : ExportAttribute
    {
        public ExportServiceAttribute(ServiceType serviceType, Type contractType)
            : base(contractType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }
    }

    /// <summary>
    /// Exports a view model under its name; the host asks the container for it by that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportViewModelAttribute : ExportAttribute
    {
        public ExportViewModelAttribute(string name)
            : base(name)
        {
        }
    }

    public static class LocatorBootstrapper
    {
        private static readonly object _lock = new object();
        private static CompositionContainer _container;

        /// <summary>
        /// The one container of the application, made on the first call from the parts in the
        /// application's folder.
        /// </summary>
        public static CompositionContainer EnsureLocatorBootstrapper()
        {
            lock (_lock)
            {
                if (_container == null)
                {
                    var parts = new List<Type>();
                    foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                    {
                        Assembly assembly;
                        Type[] types;
                        try
                        {
                            assembly = Assembly.LoadFrom(file);
                            if (!assembly.GetReferencedAssemblies().Any(a => a.Name == "System.ComponentModel.Composition"))
                            {
                                continue;
                            }
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types;
                        }
                        catch (BadImageFormatException)
                        {
                            continue;
                        }
                        foreach (var type in types)
                        {
                            // Types that this runtime cannot load whole (WPF on Mono) are left out.
                            try
                            {
                                if (type != null && new TypeCatalog(type).Parts.Any())
                                {
                                    parts.Add(type);
                                }
                            }
                            catch (TypeLoadException)
                            {
                            }
                        }
                    }
                    _container = new CompositionContainer(new TypeCatalog(parts), true);
                }
                return _container;
            }
        }
    }
}
