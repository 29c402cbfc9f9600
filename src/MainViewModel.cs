/*
 * Drives the main device list. The constructor sets title and icon from a static filter,
 * subscribes to the discovery service's events and starts its initialization on a background task,
 * which then runs a refresh: clear the list and send a discovery request. Each discovered record
 * is transformed, filtered and, if its MAC is not yet listed, added as a BriefViewModel on the UI
 * thread. Collection events hook each item's detail commands to the service, so save and reboot
 * requests flow back through SendRequest. Errors reach ShowMessage on the UI thread.
 */
using ConnLib;
using DiscoveryLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Utility;

namespace DiscoveryApp
{
    public class MainViewModel : ViewModel
    {
        #region Members

        private string m_strTitle = "Discovery App";

        private ImageSource m_imgIcon = CooperateFilter.ICON_BRITERO;

        private ObservableCollection<BriefViewModel> m_obcModelCollection = new ObservableCollection<BriefViewModel>();

        private RelayCommand m_oRefreshCommand = null;

        /// <summary>
        /// Static so that the static IsInternalUsed, read while each DetailViewModel is built, can
        /// use it.
        /// </summary>
        private static CooperateFilter m_oFilter = new CooperateFilter();

        /// <summary>
        /// Applied to each incoming record before filtering; it may rewrite or replace the record
        /// through the ref parameter.
        /// </summary>
        private static NeutralTransform m_oTransform = new NeutralTransform();

        private bool m_bDiscoveryReady = false;

        private DiscoveryEx m_oModel = null;

        public MessageHandler ShowMessage;

        #endregion Members

        #region Constructors

        public MainViewModel()
        {
            String strVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.Title = String.Format("{0} {1} v{2}", m_oFilter.DefineName, this.Title, strVersion);
            this.Icon = m_oFilter.DefineIcon;

            m_obcModelCollection.CollectionChanged += OnModelCollectionChanged;

            m_oModel = new DiscoveryEx();
            m_oModel.DiscoveryChanged += OnDiscoveryChanged;
            m_oModel.ErrorOccurred += OnErrorOccurred;

            this.InitDiscoveryModel();
        }

        #endregion Constructors

        #region Properties

        public String Title
        {
            get { return m_strTitle; }
            set
            {
                if (m_strTitle == value)
                {
                    return;
                }

                m_strTitle = value;
                this.OnPropertyChanged("Title");
            }
        }

        public ImageSource Icon
        {
            get { return m_imgIcon; }
            set
            {
                if (m_imgIcon == value)
                {
                    return;
                }

                m_imgIcon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        public ObservableCollection<BriefViewModel> ModelCollection
        {
            get { return m_obcModelCollection; }
            set
            {
                m_obcModelCollection = value;
                this.OnPropertyChanged("ModelCollection");
            }
        }

        public RelayCommand RefreshCommand
        {
            get
            {
                if (m_oRefreshCommand == null)
                {
                    m_oRefreshCommand = new RelayCommand();
                    m_oRefreshCommand.CanExecuteAction = obj => { return true; };
                    // Clearing first means the list is rebuilt only from replies to this discovery
                    // request.
                    m_oRefreshCommand.ExecuteAction = obj =>
                    {
                        ClearCollection();

                        OnCommandExecute(REQUEST_TYPE.DISCOVERY, obj);
                    };
                }

                return m_oRefreshCommand;
            }
        }

        public bool DiscoveryReady
        {
            get { return m_bDiscoveryReady; }
            set
            {
                if (m_bDiscoveryReady == value)
                {
                    return;
                }

                m_bDiscoveryReady = value;
                this.OnPropertyChanged("DiscoveryReady");
            }
        }

        /// <summary>
        /// True when the filter's vendor check returns false for an empty vendor ID; each
        /// DetailViewModel copies it into ShowVID.
        /// </summary>
        public static bool IsInternalUsed
        {
            get { return !m_oFilter.IsFilteringV(string.Empty); }
        }

        #endregion Properties

        #region Help Methods

        private void InitDiscoveryModel()
        {
            // Initialize runs on a pool thread; DiscoveryReady turns true only if it returns
            // without throwing.
            Task.Factory.StartNew(() =>
            {
                if (m_oModel != null)
                {
                    m_oModel.Initialize();
                }

                DiscoveryReady = true;
            })
            .ContinueWith(antecedent =>
            {
                // A fault reports the inner exception's message and skips the first refresh.
                if (antecedent.IsFaulted)
                {
                    OnErrorOccurred(m_oModel, antecedent.Exception.InnerException.Message);
                    return;
                }

                this.RefreshCommand.Execute(null);
            });
        }

        #endregion Help Methods

        #region Event Handlers

        /// <summary>
        /// Added items get their detail's CommandExecute wired to this view model and removed ones
        /// are unwired; Clear would raise Reset with no OldItems, which is why ClearCollection
        /// removes items one at a time.
        /// </summary>
        private void OnModelCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BriefViewModel item in e.NewItems)
                {
                    item.Detail.CommandExecute += OnCommandExecute;
                }
            }

            if (e.OldItems != null)
            {
                foreach (BriefViewModel item in e.OldItems)
                {
                    item.Detail.CommandExecute -= OnCommandExecute;
                }
            }
        }

        private void OnDiscoveryChanged(object sender, DiscoveryInfo info)
        {
            // Discovery events may arrive off the UI thread; the work is queued on the dispatcher
            // because the list is bound to the view.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                m_oTransform.Process(ref info);

                // A record is listed when at least one of the vendor, product or name checks
                // returns false; only a record for which all three return true is dropped.
                if (!m_oFilter.IsFilteringV(info.sVendorID)
                    || !m_oFilter.IsFilteringP(info.sProductID)
                    || !m_oFilter.IsFilteringN(info.sProductName))
                {
                    // A device already listed with the same MAC string is ignored, so repeated
                    // replies add no rows.
                    IEnumerable<BriefViewModel> target = ModelCollection.Where(
                        item => item != null && item.MACAddress.Equals(info.sMacAddr));

                    if (target == null || target.Count() == 0)
                    {
                        PRODUCT_SERIES series = m_oFilter.GetSeriesType(info.sProductID);

                        ModelCollection.Add(new BriefViewModel(info, series));
                    }
                }
            }));
        }

        private void OnErrorOccurred(object sender, String strMessage)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ShowMessage != null)
                {
                    ShowMessage(sender, strMessage);
                }
            }));
        }

        private void OnCommandExecute(REQUEST_TYPE request, params Object[] e)
        {
            if (m_oModel != null)
            {
                // Save and reboot requests from any detail, and the refresh's discovery request,
                // all end here; nothing is sent once Dispose has cleared m_oModel.
                m_oModel.SendRequest(request, e);
            }
        }

        #endregion Event Handlers

        #region Destructors

        ~MainViewModel()
        {
            this.Dispose();
        }

        public new void Dispose()
        {
            // Emptying the list first unhooks every item's commands through collection events,
            // before this handler itself is detached.
            this.ClearCollection();

            m_obcModelCollection.CollectionChanged -= OnModelCollectionChanged;

            if (m_oModel != null)
            {
                m_oModel.DiscoveryChanged -= OnDiscoveryChanged;
                m_oModel.ErrorOccurred -= OnErrorOccurred;

                m_oModel.Dispose();
                // Cleared so a second Dispose, such as from the finalizer, skips the service
                // teardown.
                m_oModel = null;
            }
        }

        private void ClearCollection()
        {
            // Walking from the end keeps each remaining index valid and raises one Remove event
            // per item.
            for (Int32 i = (ModelCollection.Count - 1); i >= 0; i--)
            {
                ModelCollection.RemoveAt(i);
            }
        }

        #endregion Destructors
    }
}
