/*
 * Supplies one row of the device list: each summary property reads straight from a DetailViewModel
 * built in the constructor, and Detail hands that same object to the detail window and to the
 * command wiring in the main view model.
 */
using DiscoveryLib;
using System;
using Utility;

namespace DiscoveryApp
{
    public class BriefViewModel : ViewModel
    {
        #region Members

        private DetailViewModel m_vmDetail;

        #endregion Members

        #region Properties

        public String ProductName
        {
            get { return m_vmDetail.ProductName; }
        }

        public String Description
        {
            get { return m_vmDetail.Description; }
        }

        public String IPAddress
        {
            get { return m_vmDetail.IPAddress; }
        }

        public String MACAddress
        {
            get { return m_vmDetail.MACAddress; }
        }

        public DetailViewModel Detail
        {
            get { return m_vmDetail; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Record and series go unchanged to the detail, where a U330 series adds an IP mode choice
        /// and makes both ports read-only.
        /// </summary>
        public BriefViewModel(DiscoveryInfo info, PRODUCT_SERIES series = PRODUCT_SERIES.SERIES_UNKNOWN)
        {
            m_vmDetail = new DetailViewModel(info, series);
        }

        #endregion Constructors
    }
}
