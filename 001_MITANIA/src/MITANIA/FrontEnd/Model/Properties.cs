/*
 * Builds protected names for registration settings. Each property passes a fixed label, or for
 * DefaultTheme the theme name, to Convert1.Encrypt with RandomFunction.SelectRegistrationKey for
 * its own index. Values are recomputed on every read.
 */
using MITANIA.FrontEnd.Common;

namespace MITANIA.FrontEnd.Model
{
    public class Properties
    {
        public static string EncryptionToken = "";

        public static string RegistrationKeyName
        {
            get
            {
                return Convert1.Encrypt("Registration Key", RandomFunction.SelectRegistrationKey(2));
            }
        }

        public static string ActivationKeyName
        {
            get
            {
                return Convert1.Encrypt("Activation Key", RandomFunction.SelectRegistrationKey(3));
            }
        }

        public static string InstallationKeyName
        {
            get
            {
                return Convert1.Encrypt("Installation Key", RandomFunction.SelectRegistrationKey(1));
            }
        }

        public static string InstallationDate
        {
            get
            {
                return Convert1.Encrypt("Installation Key", RandomFunction.SelectRegistrationKey(4));
            }
        }

        /// <summary>
        /// activationkey and activationkeyValue both use index 5, pairing Encrypt with Decrypt
        /// under the same key value.
        /// </summary>
        public static string activationkey(string key)
        {
            return Convert1.Encrypt(key, RandomFunction.SelectRegistrationKey(5));
        }
        public static string activationkeyValue(string key)          
        {
            return Convert1.Decrypt(key, RandomFunction.SelectRegistrationKey(5));
        }
      
        public static string DefaultTheme
        {
            get
            {
                return Convert1.Encrypt(RandomFunction.GetThemeName(), RandomFunction.SelectRegistrationKey(6));
            }
        }

        public static string RegKey
        {
            get
            {
                // Returns a path under Software\ ending in the value for index 7.
                return @"Software\" + RandomFunction.SelectRegistrationKey(7);
            }
        }
    }
}
