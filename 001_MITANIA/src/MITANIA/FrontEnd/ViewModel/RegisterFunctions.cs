/*
 * Runs the product registration windows. The commands check the bound form fields and open a
 * Registration dialog that uses this same instance as its DataContext. If the dialog reports
 * success, they show Login and close the calling window passed as the command parameter.
 * Activation has two paths. The online path sends the keys to the licence server and, on
 * "Success", replaces the single Registration row. The offline path AES-decrypts the activation
 * key and compares its first eight digits with SecurityManager.GetSerial. SelectVersions repeats
 * that decryption on the stored row to name the edition. GetWebResponse turns a server reply into
 * an integer code, with -1 for any failure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.ViewModel;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Common;
using System.Windows.Input;
using System.IO;
using System.Linq;
using System.Data;
using System.Windows.Controls.Primitives;
using DalnoTia;
using System.Net;
using KeyGenerator;
using System.Security.Cryptography;
using ObviRel;
using DalnoTia.Utilities;
using MessageBox = System.Windows.Forms.MessageBox;

namespace MITANIA.FrontEnd.ViewModel
{
    public class RegisterFunctions : ViewModelBase
    {
        public ICommand RegisterOffline => new RelayCommand(onRegisterOffline);
        public ICommand CmdCancelOnline => new RelayCommand(onCmdCancelOnline);
        public ICommand RegisterOnline => new RelayCommand(onRegisterOnline);
        public ICommand RegisterLater => new RelayCommand(onRegisterLater);
        public ICommand GenerateProductKey => new RelayCommand(onGenerateProductKey);
        public ICommand RegisterOfflineApplication => new RelayCommand(onRegisterOfflineApplication);
        public ICommand CmdRegisterOnline => new RelayCommand(onRegisterOnlineAcc);

        //**********************Registration Form Variables************************//
        private string _Name = "";
        public string Name { get { return _Name; } set { _Name = value; OnPropertyChanged("Name"); } }
        private string _CompanyName = "";
        public string CompanyName { get { return _CompanyName; } set { _CompanyName = value; OnPropertyChanged("CompanyName"); } }
        private string _Contact = "";
        public string Contact { get { return _Contact; } set { _Contact = value; OnPropertyChanged("Contact"); } }
        private string _Email = "";
        public string Email { get { return _Email; } set { _Email = value; OnPropertyChanged("Email"); } }
        private string _State = "";
        public string State { get { return _State; } set { _State = value; OnPropertyChanged("State"); } }
        private string _Country = "";
        public string Country { get { return _Country; } set { _Country = value; OnPropertyChanged("Country"); } }
        private string _ProdKey = "";
        public string ProdKey { get { return _ProdKey; } set { _ProdKey = value; OnPropertyChanged("ProdKey"); } }
        private string _SysKey = "";
        public string SysKey { get { return _SysKey; } set { _SysKey = value; OnPropertyChanged("SysKey"); } }
        private string _ActKey = "";
        public string ActKey { get { return _ActKey; } set { _ActKey = value; OnPropertyChanged("ActKey"); } }
        private string _RegistrationType = "";
        /// <summary>
        /// The value is set by onRegisterOnline or onRegisterOffline before the dialog opens.
        /// Because the dialog shares this instance, onRegisterOfflineApplication reads this value
        /// to choose the activation path.
        /// </summary>
        public string RegistrationType { get { return _RegistrationType; } set { _RegistrationType = value; }}



        private void onCmdRegisterOnline(object param)
        {

        }

        /// <summary>
        /// These are numeric field ids passed to UtilityFunctions to read or write stored client
        /// values. The numbers are the ids, so reordering the members would change which stored
        /// field is used.
        /// </summary>
        private enum ClientDetails
        {
            name = 1,
            CompanyName = 2,
            StateName = 3,
            CountryName = 4,
            Address = 5,
            productkey = 6,
            CDKey = 7,
            RegKey = 8,
            ProductKeyValid=9,
            phone = 10, email = 11
        }

        /// <summary>
        /// The parameter must be a Window, or the cast throws.
        /// </summary>
        private void onCmdCancelOnline(object param)
        {
            ((System.Windows.Window)param).Close();
        }

        private void onRegisterOnline(object param)
        {
            // Fields are checked in order and only the first empty one is reported. State, Country
            // and Email are not required.
            if (Name == "")
            {
                MessageBox.Show("Please enter the name");
            }
            else if (CompanyName == "")
            {
                System.Windows.MessageBox.Show("Please enter the company name");
            }
            else if (Contact == "")
            {
                System.Windows.MessageBox.Show("Please enter the contact number");
            }
            else if (ProdKey == "")
            {
                System.Windows.MessageBox.Show("Please enter the product key");
            }
            else
            {
                RegistrationType = "Online";
                DalnoTia.View.Registration registration = new DalnoTia.View.Registration();
                registration.DataContext = this;
                registration.ShowDialog();
                if (registration.success)
                {
                    // The command parameter must be the RegisterOnline window, or the cast throws
                    // after a successful registration.
                    DalnoTia.RegisterOnline RO = (DalnoTia.RegisterOnline)param;
                    new MITANIA.Card.FrontEnd.Login().Show();
                    // The static flag is set before Close, so anything that runs while the window
                    // closes already sees it as true.
                    DalnoTia.RegisterOnline.IsButtonClick = true;
                    RO.Close();
                }
            }
        }

        private bool ValidateRegistration(string productkey)
        {
            // The product key is read from the stored client values, not taken from the parameter.
            int iResult = GetWebResponse("http://localhost/swreg/ClientAccess.aspx?Action=CVTRHJSAWEBGFPBDCS&Id=0&ProductKey=" + GetClientValue((int)ClientDetails.productkey));

            // Only code 3 counts as valid. A -1 from GetWebResponse, caused by a network or parse
            // failure, falls to the default case and its generic error message.
            switch (iResult)
            {
                case 0:
                    MessageBox.Show("The seriel no is not valid",
                                "Register LORVOTO", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;

                case 1:
                    MessageBox.Show("Registration key already generated",
                               "Register LORVOTO", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;

                case 2:
                    MessageBox.Show("The seriel no is not valid",
                               "Register LORVOTO", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;

                case 3:
                    return true;

                default:
                    MessageBox.Show("Error occured in registration",
                                "Register LORVOTO", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
            }
        
        }

        /// <summary>
        /// Skips registration and goes to Login in the same way a successful registration does.
        /// </summary>
        private void onRegisterLater(object param)
        {
            DalnoTia.RegisterOnline RO = (DalnoTia.RegisterOnline)param;
            new MITANIA.Card.FrontEnd.Login().Show();
            DalnoTia.RegisterOnline.IsButtonClick = true;
            RO.Close();
        }

        private void onRegisterOfflineApplication(object param)
        {
                if (ActKey == "")
                {
                    MessageBox.Show("Please enter the Activation Key");
                }
                else
                {
                    // "Online" is set only by onRegisterOnline. Every other value, including the
                    // empty initial value, takes the offline decryption path below.
                    if (RegistrationType == "Online")
                    {
                        WebClient wb = new WebClient();
                        // Spaces are removed from each key before sending. The current time is
                        // appended as ddMMyyyyHHmmss.
                        string uri = ConnectionHelper.Setting("LicenceServer", "http://localhost:8095") + "/service.aspx?ctype=actsave&slno=" + ProdKey.Replace(" ", "") + "&ActKey=" + ActKey.Replace(" ", "") + "&syskey=" + SysKey.Replace(" ", "")  + "&timeregistration=" + DateTime.Now.ToString("ddMMyyyyHHmmss");
                        string response = wb.DownloadString(uri);
                        // Only the exact reply "Success" is accepted. Any other text, including
                        // different casing or whitespace, shows the invalid-key message.
                        if (response == "Success")
                        {
                            // The table is cleared first, so it holds at most one registration
                            // row. If the delete or the insert fails, the invalid-key message is
                            // shown.
                            if (DataAccess.ConnectionHelper.ExecuteNonQuery("Delete FROM Registration"))
                            {
                                // EscapeSql doubles single quotes before each value is placed in
                                // the statement. For example, O'Neil is written as O''Neil.
                                if (DataAccess.ConnectionHelper.ExecuteNonQuery("INSERT INTO Registration(CompanyName, StateProvince, Contact, Country, Email, Name, ProductKey, SystemKey, ActivationKey)" +
                                            "VALUES('" + EscapeSql(CompanyName) + "','" + EscapeSql(State) + "','" + EscapeSql(Contact) + "','" + EscapeSql(Country) + "','" + EscapeSql(Email) + "','" + EscapeSql(Name) + "','" + EscapeSql(ProdKey.Replace(" ", "")) + "','" + EscapeSql(SysKey.Replace(" ", "")) + "','" + EscapeSql(ActKey.Replace(" ", "")) + "')"))
                                {
                                    MessageBox.Show("Registered Successfully");
                                    // register is the dialog that opened this view model, if any.
                                    // Setting success before Close lets the waiting ShowDialog
                                    // caller see the result.
                                    if (register != null)
                                    {
                                        register.success = true;
                                        register.Close();
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Invalid Activaion Key");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Invalid Activaion Key");
                            }
                        }
                        else
                        {
                            MessageBox.Show("Invalid Activaion Key");
                        }
                        
                        
                    }
                    else
                    {
                        try
                        {
                            AES aes = new AES(System.Text.Encoding.UTF8);
                            RNGCryptoServiceProvider rm = new RNGCryptoServiceProvider();
                            // With spaces removed, the first 20 characters are the ciphertext and
                            // the rest is key material. A key shorter than 20 characters throws
                            // here and the catch reports it as invalid.
                            string s = ActKey.Replace(" ", "").Substring(20);
                            byte[] b = System.Text.Encoding.ASCII.GetBytes(s);
                            byte[] key = new byte[32];
                            b.CopyTo(key, 0);
                            byte[] iv = new byte[16];
                            // The tail bytes fill the 32-byte key from offset 0 and the 16-byte IV
                            // from offset 6. A tail longer than 10 bytes does not fit in the IV
                            // from that offset, so CopyTo throws and the key is rejected.
                            b.CopyTo(iv, 6);
                            string ret = aes.Decrypt(ActKey.Replace(" ", "").Remove(20), key, iv);
                            SecurityManager securityManager = new SecurityManager();
                            // The first eight decrypted characters must parse as this machine's
                            // serial. If they do not match, the method ends without any message.
                            if (securityManager.GetSerial() == long.Parse(ret.Remove(8)))
                            {
                                DataAccess.ConnectionHelper.ExecuteNonQuery("Delete FROM Registration");
                                DataAccess.ConnectionHelper.ExecuteNonQuery("INSERT INTO Registration(CompanyName, StateProvince, Contact, Country, Email, Name, ProductKey, SystemKey, ActivationKey)" +
                                              "VALUES('" + EscapeSql(CompanyName) + "','" + EscapeSql(State) + "','" + EscapeSql(Contact) + "','" + EscapeSql(Country) + "','" + EscapeSql(Email) + "','" + EscapeSql(Name) + "','" + EscapeSql(ProdKey.Replace(" ", "")) + "','" + EscapeSql(SysKey.Replace(" ", "")) + "','" + EscapeSql(ActKey.Replace(" ", "")) + "')");
                                MessageBox.Show("Registered Successfully");
                                if (register != null)
                                {
                                    register.success = true;
                                    register.Close();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Invalid Activation Key");
                        }
                    }
                }
        }

        /// <summary>
        /// Uses only the first Registration row and repeats the offline key layout. A matching
        /// serial followed by "02" gives "Premium" and by "03" gives "Ultimate". Any other case, or
        /// no row, gives "Not Registered". This method has no catch, so a malformed stored key
        /// throws to the caller.
        /// </summary>
        public static string SelectVersions()
        {
            DataTable dt = DataAccess.ConnectionHelper.ExecuteDataTable("SELECT * FROM Registration");
            if (dt.Rows.Count > 0)
            {
                

                AES aes = new AES(System.Text.Encoding.UTF8);
                RNGCryptoServiceProvider rm = new RNGCryptoServiceProvider();
                string s = dt.Rows[0]["ActivationKey"].ToString().Replace(" ", "").Substring(20);
                byte[] b = System.Text.Encoding.ASCII.GetBytes(s);
                byte[] key = new byte[32];
                b.CopyTo(key, 0);
                byte[] iv = new byte[16];
                b.CopyTo(iv, 6);
                string ret = aes.Decrypt(dt.Rows[0]["ActivationKey"].ToString().Remove(20), key, iv);
                SecurityManager securityManager = new SecurityManager();
                if (securityManager.GetSerial() == long.Parse(ret.Remove(8)))
                {
                    
                    if (ret.Substring(8).ToString() == "02")
                    {
                        //premium
                        return "Premium";
                    }
                    else if (ret.Substring(8).ToString() == "03")
                    {
                        //ultimate
                        return "Ultimate";
                    }
                    else
                    {
                        return "Not Registered";
                    }

                }
                else
                {
                    return "Not Registered";
                }

            }

            return "Not Registered";
        }

        /// <summary>
        /// The generated key is saved to the model, shown in the calling window's product key box,
        /// and recorded as a valid product key in the client values.
        /// </summary>
        private void onGenerateProductKey(object param)
        {
                string prodKey = ModTimepaq.ReturnProdKey("LORVOTO", "ELITE");
                Model.Registration.CreateProductKey(prodKey);
                ((DalnoTia.RegisterOnline)param).txtProductKey.Text = prodKey;
                UtilityFunctions.UpdateClientValues((int)ClientDetails.productkey, prodKey);
                UtilityFunctions.UpdateClientValues((int)ClientDetails.ProductKeyValid, "YES");
        }

        public void onRegisterOffline(object param)
        {          
            if (Name == "")
            {
                MessageBox.Show("Please enter the name");
            }
            else if (CompanyName == "")
            {
                System.Windows.MessageBox.Show("Please enter the company name");
            }
            else if (Contact == "")
            {
                System.Windows.MessageBox.Show("Please enter the contact number");
            }
            else if (ProdKey == "")
            {
                System.Windows.MessageBox.Show("Please enter the product key");
            }
            else
            {
                RegistrationType = "Offline";
                DalnoTia.View.Registration registration = new DalnoTia.View.Registration();
                registration.DataContext = this;
                registration.ShowDialog();
                if (registration.success)
                {
                    DalnoTia.RegisterOnline RO = (DalnoTia.RegisterOnline)param;
                    new MITANIA.Card.FrontEnd.Login().Show();
                    DalnoTia.RegisterOnline.IsButtonClick = true;
                    RO.Close();
                }

            }
        }

        /// <summary>
        /// The parameter must be the onlineRegistration window. Only result code 1 activates; every
        /// other code, including -1, returns silently with the window still open.
        /// </summary>
        public void onRegisterOnlineAcc(object param)
        {
                onlineRegistration OR = (onlineRegistration)param;

                int iResult = GetWebResponse(ConnectionHelper.Setting("LicenceServer", "http://localhost:8095") + "/ClientAccess/ClientAccess.aspx?Action=XTNJGSWIOLGSDCBTQWV&CDKey="
                                                     + OR.txtCDKey.Text + "&RegKey=" + OR.txtRegistration.Text);

                if (iResult == 1)
                {
                    UtilityFunctions.Registered(OR.txtRegistration.Text);
                    MessageBox.Show("LORVOTO successfully activated",
                                 "LORVOTO Activated", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                DalnoTia.RegisterOnline.IsRegistered = true;
                new MITANIA.Card.FrontEnd.Login().Show();
                DalnoTia.RegisterOnline.IsButtonClick = true;

                OR.Close();
                }
        }

        private void SaveProductKey(object param)
        {
        }

        public static void SaveClValues(int fldid, string value)
        {
        }

        private bool ValidateResults(object param)
        {
            return true;
        }

        /// <summary>
        /// Reads a stored client value by its ClientDetails id.
        /// </summary>
        public static string GetClientValue(int fldid)
        {
            return UtilityFunctions.GetClientValues(fldid);
        }

        /// <summary>
        /// Disabling the cache makes every call reach the server. The body is split on a fixed
        /// separator token. Any piece containing "Response-" replaces the result without that
        /// prefix, and the last such piece wins. Example: a piece "Response-3" gives 3.
        /// </summary>
        public static int GetWebResponse(string uri)
        {
            try
            {
                System.Net.WebRequest objRequest = System.Net.WebRequest.Create(uri);
                objRequest.CachePolicy =
                    new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
                objRequest.Method = "GET";
                System.IO.Stream objStream = objRequest.GetResponse().GetResponseStream();
                System.IO.StreamReader objReader = new System.IO.StreamReader(objStream);
                string sResult = objReader.ReadToEnd();
                objReader.Close();
                objStream.Close();
                string[] sArray = { "#@!@@ZZZZZZRWEWWWWWREE(%(#(#($*$*" };
                string[] sSeparator = sResult.Split(sArray, StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in sSeparator)
                { if (s.Contains("Response-")) sResult = s.Replace("Response-", ""); }
                // "\\t\\n" in C# source is the literal text backslash-t backslash-n, not tab and
                // newline. Any failure, from the request through this parse, returns -1.
                return int.Parse(sResult.Replace("\\t\\n", ""));
            }
            catch (Exception ex1)
            {
                return -1;
            }
        }

        /// <summary>
        /// Null becomes empty text, and each single quote is doubled.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// dynamic, so the success and Close calls on it are bound only at run time.
        /// </summary>
        public dynamic register = null;
    }
}
