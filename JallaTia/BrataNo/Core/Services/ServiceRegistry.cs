/*
 * Groups the nine service contracts into one object built by constructor injection, so consumers
 * can reach any service through a single reference. Every property has a private setter and is
 * assigned only in the constructor, so the set of services cannot change after construction. The
 * SCCM contract comes from the Services.ComService namespace; the others come from this one.
 */
using Services.ComService;

namespace BrataNo.Core.Services
{
    public class ServiceRegistry
    {
        /// <summary>
        /// No argument is checked here, so a null passed in is exposed unchanged by the matching
        /// property.
        /// </summary>
        public ServiceRegistry(ITransferService dataTransferService, IRequestService dataRequestService, IVerificationService verificationService,
            ILauncherService launcherService, IComService comService, ISccmComService sccmComService, IVmwareService vmwareService,
            IParallelsService parallelsService, ICitrixService citrixService)
        {
            DataTransferService = dataTransferService;
            DataRequestService = dataRequestService;
            VerificationService = verificationService;
            LauncherService = launcherService;
            ComService = comService;
            SccmComService = sccmComService;
            VmwareService = vmwareService;
            ParallelsService = parallelsService;
            CitrixService = citrixService;
        }

        public ITransferService DataTransferService { get; private set; }
        public IRequestService DataRequestService { get; private set; }
        public IVerificationService VerificationService { get; private set; }
        public ILauncherService LauncherService { get; private set; }
        public IComService ComService { get; private set; }
        public ISccmComService SccmComService { get; private set; }
        public IVmwareService VmwareService { get; private set; }
        public IParallelsService ParallelsService { get; private set; }
        public ICitrixService CitrixService { get; private set; }
    }
}
