using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace DiscoveryApp
{
    public partial class DetailWindow : Window
    {
        #region Constructors

        public DetailWindow(DetailViewModel vmDetail)
        {
            InitializeComponent();

            this.DataContext = vmDetail;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Setting it points the open window at another device.
        /// </summary>
        public DetailViewModel ViewModel
        {
            get { return (DetailViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// A closed window can't be shown again; its owner makes a new one then.
        /// </summary>
        public Boolean IsClosed { get; private set; }

        #endregion Properties

        #region Event Handlers

        protected override void OnClosed(EventArgs e)
        {
            IsClosed = true;

            base.OnClosed(e);
        }

        /// <summary>
        /// Opens the device's web page in the browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        #endregion Event Handlers
    }
}
