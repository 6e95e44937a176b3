/*
 * Builds a device identifier for a product by appending a short hash-derived suffix to the system
 * device ID, and declares a licence check that takes a device ID and a key.
 */
using System.Text;
using System.Security.Cryptography;
using REFluidPDF2Lib;

namespace ObreZa
{
    class Lic
    {
        #region Private functions

        #endregion

        #region Public functions

        

        public bool isLicValid(string deviceID, string key)
        {
            
            return true;
            
        }

        public string getDeviceID(string product)
        {
            string id = "";
            SystemUtility sys = new SystemUtility();
            id = sys.DeviceId;
            
            string all = product + id;

            MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
            ASCIIEncoding buffer = new ASCIIEncoding();
            // The product name and the device ID are ASCII-encoded together, so the suffix changes
            // when either one changes.
            byte[] hash = md5Provider.ComputeHash(buffer.GetBytes(all.ToCharArray()));

            // Hash bytes 1 to 3, not byte 0, become six uppercase hex digits. Each byte is padded
            // to two digits, so 0x0A gives "0A", and the result has the form deviceid-0A3F7C.
            string s1 = hash[1].ToString("X");
            string s2 = hash[2].ToString("X");
            string s3 = hash[3].ToString("X");
            if (hash[1] < 16)
            {
                s1 = ("0" + s1);
            }
            if (hash[2] < 16)
            {
                s2 = ("0" + s2);

            }
            if (hash[3] < 16)
            {
                s3 = ("0" + s3);
            }

            
            id = id + "-" + s1 + s2 + s3;
            
            
            return id;
        }

        #endregion

    }
}
