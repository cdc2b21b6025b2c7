/*
 * Holds the single app-wide choice of environment settings. The private constructor registers a
 * Local entry only when a local host is configured, then always adds Prod, and selects the first
 * entry. SwitchTo finds the entry for the requested type and stores it. It then pushes that entry
 * to the global settings and to the request provider's API key.
 */
using System.Collections.Generic;
using System.Linq;

using GalaSoft.MvvmLight.Ioc;

namespace DALSALIN.Mobile.Services.ApiEnvironment
{
    public sealed class EnvironmentService
    {
        private readonly IList<IEnvironmentSettings> EnvironmentSettings = new List<IEnvironmentSettings>();

        public static EnvironmentService Instance { get; } = new EnvironmentService();

        private EnvironmentService()
        {
            if (!string.IsNullOrEmpty(LocalEnvironmentSettings.Host))
                EnvironmentSettings.Add(new LocalEnvironmentSettings());
            EnvironmentSettings.Add(new ProdEnvironmentSettings());
            // First() makes Local the default whenever it was registered, and Prod otherwise.
            Settings = EnvironmentSettings.First();
        }

        public IEnvironmentSettings Settings { get; private set; }

        public IEnvironmentSettings SwitchTo(EnvironmentType type)
        {
            // Single throws when no registered entry has the requested type.
            var setting = EnvironmentSettings.Single(x => x.Type == type);

            Settings = setting;
            GlobalSetting.Instance.ChangeTo(setting);

            SimpleIoc.Default.GetInstance<IRequestProvider>().SwitchApiKey(setting);

            return setting;
        }

        /// <summary>
        /// Format "G" yields the enum member names, listed in registration order.
        /// </summary>
        public string[] AvailableEnvironments => EnvironmentSettings.Select(x => x.Type.ToString("G")).ToArray();
    }
}
