/*
 * Hosts the main device list and a single detail window. The constructor creates the MainViewModel
 * as data context and listens for its messages; a message is shown once and then closes the
 * window. Double-clicking a row opens or retargets the detail window, while a selection change
 * retargets it only when it is visible. Closing shuts the detail window and disposes the view
 * model.
 */
using ConnLib;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DiscoveryApp
{
    public partial class MainWindow : Window
    {
        #region Members

        private MainViewModel m_vmMain = null;

        private DetailWindow m_winDetail = null;

        private String m_strCurMessage = String.Empty;

        #endregion Members

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();

            m_vmMain = new MainViewModel();
            m_vmMain.ShowMessage += OnShowMessage;

            this.DataContext = m_vmMain;
        }

        #endregion Constructors

        #region Event Handlers

        private void OnShowMessage(object sender, String message)
        {
            // A message equal to the last one shown is ignored, so a repeated error raises no
            // second box.
            if (m_strCurMessage.Equals(message))
            {
                return;
            }
            m_strCurMessage = message;

            MessageBox.Show(this, message, "Warning", MessageBoxButton.OK, MessageBoxImage.Hand);

            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (m_winDetail != null)
            {
                m_winDetail.Close();
            }

            if (m_vmMain != null)
            {
                m_vmMain.ShowMessage -= OnShowMessage;
                // Unhooked and disposed once; the null check skips this on any later call.
                m_vmMain.Dispose();
                m_vmMain = null;
            }

            base.OnClosing(e);
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection alone never opens the detail window; it only switches one that is already
            // visible.
            if (m_winDetail == null || m_winDetail.IsVisible == false)
            {
                return;
            }

            if (e.AddedItems == null || e.AddedItems.Count == 0)
            {
                return;
            }

            BriefViewModel item = (BriefViewModel)e.AddedItems[0];
            if (item == null || item.Detail == null)
            {
                return;
            }

            ShowDetail(item);
        }

        private void ListView_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            ListViewItem control = (ListViewItem)sender;
            if (control == null)
            {
                return;
            }

            BriefViewModel item = (BriefViewModel)control.DataContext;
            if (item == null || item.Detail == null)
            {
                return;
            }

            ShowDetail(item);
        }

        private void ShowDetail(BriefViewModel item)
        {
            // A new window is built when none exists or the last one was closed; a visible window
            // is retargeted; a hidden, unclosed one is shown again as it was.
            if (m_winDetail == null || m_winDetail.IsClosed)
            {
                m_winDetail = new DetailWindow(item.Detail);
                m_winDetail.Owner = this;
            }
            else if (m_winDetail.IsVisible)
            {
                m_winDetail.ViewModel = item.Detail;
            }

            m_winDetail.Show();
        }

        #endregion Event Handlers
    }
}
