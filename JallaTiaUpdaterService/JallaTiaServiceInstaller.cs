using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel;
using System.Security.Permissions;
using JallaTiaUpdaterService.Common;

namespace JallaTiaUpdaterService
{
    [RunInstaller(true)]
    public class JallaTiaServiceInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller jallaTiaUpdateProcessInstaller;
        private ServiceInstaller jallaTiaUpdateServiceInstaller;

        public JallaTiaServiceInstaller()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnCommitted(IDictionary savedState)
        {
            base.OnCommitted(savedState);

            // start the service
            ServiceController controller = new ServiceController("JallaTiaService");
            controller.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            this.jallaTiaUpdateProcessInstaller = new ServiceProcessInstaller();
            this.jallaTiaUpdateServiceInstaller = new ServiceInstaller();

            this.jallaTiaUpdateProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.jallaTiaUpdateProcessInstaller.Password = null;
            this.jallaTiaUpdateProcessInstaller.Username = null;

            this.jallaTiaUpdateServiceInstaller.Description = "Updates JallaTia with elevated privileges";
            this.jallaTiaUpdateServiceInstaller.ServiceName = "JallaTiaService";
            this.jallaTiaUpdateServiceInstaller.StartType = ServiceStartMode.Automatic;

            this.Installers.AddRange(new Installer[] { this.jallaTiaUpdateProcessInstaller, this.jallaTiaUpdateServiceInstaller });
        }
    }
}
