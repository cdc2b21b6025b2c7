/*
 * A base class holding the address, installation and workflow data shared by the start-service and
 * stop-service managers. The protected constructor means only subclasses create it, and each
 * subclass singleton keeps its own copy of these properties.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Utilities
{
    public class StopStartServiceManager
    {
        /// <summary>
        /// Leaves all properties at their defaults; each subclass decides which ones to initialize.
        /// </summary>
        protected StopStartServiceManager()
        {

        }

        public ProfileInfoMicro ResidentialInformation { get; set; }
        public List<InstallationWrapper> ActiveInstallations { get; set; }
        public PremiseInstallation PremiseDetails { get; set; }
        public List<InstallationHistoryItem> InstallationHistory { get; set; }
        public ServiceAddress ServiceAddress { get; set; }
        public UpdateMailingAddressInfo MailingAddress { get; set; }
        public bool IsStartServiceUpdateAccount { get; set; }
        public bool IsStartServiceKeepAccount { get; set; }
        public string CompleteExistingMailingAddress { get; set; }
        public WorkflowType Workflow { get; set; }
    }
}
