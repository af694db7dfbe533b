/*
 * Groups the general settings and the request socket settings under one serializable node of the
 * configuration tree. Prepare creates either child when it is null and then prepares both, so
 * after it returns neither property is null and each child has its own defaults applied.
 */
using System;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Configuration.Application
{
    [Serializable]
    public class ApplicationConfiguration : Configurable
    {
        public ApplicationConfiguration()
        {

        }

        /// <summary>
        /// XmlSerializer needs the parameterless constructor; this one builds a configuration
        /// directly in code.
        /// </summary>
        public ApplicationConfiguration(GeneralConfiguration generalConfiguration, RequestSocketConfiguration socketConfiguration)
        {
            GeneralConfiguration = generalConfiguration;
            RequestSocketConfiguration = socketConfiguration;
        }

        public GeneralConfiguration GeneralConfiguration
        {
            get;
            set;
        }
        public RequestSocketConfiguration RequestSocketConfiguration
        {
            get;
            set;
        }

        public override void Prepare(ILogger logger)
        {
            if (GeneralConfiguration == null)
            {
                GeneralConfiguration = new GeneralConfiguration();
            }
            if (RequestSocketConfiguration == null)
            {
                RequestSocketConfiguration = new RequestSocketConfiguration();
            }

            GeneralConfiguration.Prepare(logger);
            RequestSocketConfiguration.Prepare(logger);
        }
    }
}
