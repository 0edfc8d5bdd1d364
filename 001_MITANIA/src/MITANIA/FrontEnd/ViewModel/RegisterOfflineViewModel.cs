/*
 * Supplies the offline registration window with three things. It builds an installation key from
 * the first IP-enabled network adapter's MAC address, offers a command that opens Login and closes
 * the window, and checks an activation service whose XML reply decides success and is recorded in
 * the registry.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MITANIA.FrontEnd.Common;
using MITANIA.Card.FrontEnd;
using System.Xml;
using System.Configuration;
using System.Management;
using DalnoTia.Utilities;

namespace MITANIA.FrontEnd.ViewModel
{
    public class RegisterOfflineViewModel
    {
        public string _installationKey = GetMACID();

        #region Properties
        /// <summary>
        /// Queries WMI Win32_NetworkAdapterConfiguration and keeps the MacAddress of the first
        /// adapter with IPEnabled true. Colons become hyphens, and with no such adapter the result
        /// is empty.
        /// </summary>
        private static string GetMACID()
        {
            ManagementClass processor = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = processor.GetInstances();
            string id = string.Empty;
            foreach (ManagementObject mo in moc)
            {
                if ((id == string.Empty) && (Convert.ToBoolean(mo["IPEnabled"])))
                {
                    id = mo["MacAddress"].ToString();
                    mo.Dispose();
                }
            }
            return id.Replace(":", "-");
        }

        public string InstallationKey
        {
            get { return _installationKey; }
            set
            {
                value = _installationKey;
            }
        }
        #endregion

        #region Commands
        public ICommand ValidateActivationKey
        {
            get { return new RelayCommand(param => onValidateActivationKey(param)); }
        }
        #endregion

        #region Actions
        /// <summary>
        /// The command parameter must be the Window to close; it is closed after Login is shown.
        /// </summary>
        private void onValidateActivationKey(object param)
        {
            { new Login().Show(); ((Window)param).Close(); }
        }
        #endregion

        #region Validation
        private bool IsActivationValid()
        {
            try
            {
                // The service address comes from the IsActivationKeyValid_api app setting; a
                // missing key throws and lands in the catch.
                string path = ConfigurationManager.AppSettings["IsActivationKeyValid_api"].ToString();
                XmlDataDocument xmldoc = new XmlDataDocument();
                string apiUrl = System.Web.HttpUtility.UrlEncode(path);
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                using (XmlReader reader = XmlReader.Create(System.Web.HttpUtility.UrlDecode(apiUrl), settings))
                {
                    int i = (int)xmldoc.DataSet.ReadXml(reader);
                }

                // Any row in the first table counts as valid and sets the register registry value
                // to true. No rows, or any exception, shows the same message and returns false.
                if (xmldoc.DataSet.Tables[0].Rows.Count > 0)
                {
                    UtilityFunctions.WriteRegistry("register", "true");
                    return true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Invalid activation key");
                    return false;
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Invalid activation key");
                return false;
            }
        }
        #endregion
    }
}
