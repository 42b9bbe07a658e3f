/*
 * Hashes passwords for storage and checks them, and saves uploaded files under generated names. A
 * stored password is SHA-1 of the UTF-8 password's SHA-1 hash followed by a 4-byte random salt,
 * then that salt again, Base64-encoded: 20 + 4 = 24 bytes, 32 characters. ComparePasswords reads
 * the salt from the last 4 bytes and repeats the steps. Both upload methods refuse extensions the
 * server would execute, and the second can also restrict to a list of allowed extensions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Web.UI.WebControls;

namespace PELVETRO.Common
{
    public class SecureUtil
    {
        #region Private Enums/Constants

        /// <summary>
        /// Must match for all stored passwords; a different value makes every existing hash fail
        /// the length check in ComparePasswords.
        /// </summary>
        private const Int32 saltLength = 4;
        //服务器会执行的文件类型, 不保存到站点目录下
        private static readonly string[] scriptFormats = { ".aspx", ".ashx", ".asmx", ".asp", ".svc", ".rem", ".soap", ".cshtml", ".vbhtml" };

        #endregion

        #region Public Static Methods
        #region  密码验证
        /// <summary>
        /// This method compares a user supplied password with the password stored 
        /// in the database.
        /// </summary>
        /// <param name="dbPassword">Base 64 Encoded string of the password in the 
        /// database.
        /// </param>
        /// <param name="ManagerPassword">User supplied password.</param>
        /// <returns>True if the password is valid other wise false.</returns>
        public static bool ComparePasswords(string dbPassword, string ManagerPassword)
        {
            // Text that is not valid Base64 makes FromBase64String throw FormatException rather
            // than return false.
            byte[] dbPasswordBytes = Convert.FromBase64String(dbPassword);
            byte[] hashedManagerPassword = HashString(ManagerPassword);

            // The the length of the database password and user password 
            // if they don't match return false
            if (dbPasswordBytes.Length == 0 ||
                    hashedManagerPassword.Length == 0 ||
                    dbPasswordBytes.Length != (hashedManagerPassword.Length + saltLength))
            {
               
                return false;
            }

            // The salt is the 4 bytes after the 20-byte hash, indexes 20 to 23 of a 24-byte stored
            // value.
            byte[] saltBytes = new byte[saltLength];

            // Retrieve salt value from database password
            for (int i = hashedManagerPassword.Length, j = 0; j < saltLength; i++, j++)
            {
                saltBytes[j] = dbPasswordBytes[i];
            }

            // Rebuilding with the stored salt gives the same 24-byte layout, so one whole-array
            // comparison checks hash and salt together.
            byte[] saltedPassword = CreateSaltedPassword(saltBytes, hashedManagerPassword);

            return CompareByteArray(dbPasswordBytes, saltedPassword);
        }
        #endregion
        #region 创建加密密码
        public static string CreateDbPassword(string password)
        {
            byte[] hashedPass = HashString(password);
            byte[] saltBytes = new byte[saltLength];
            // A fresh random salt each call, so the same password yields a different stored string
            // every time, always 32 Base64 characters long.
            RandomNumberGenerator.Create().GetBytes(saltBytes);
            return Convert.ToBase64String(CreateSaltedPassword(saltBytes, hashedPass));
        }
        #endregion



        #endregion

        #region Private Static Methods

        private static byte[] HashString(string str)
        {
            // UTF-8 bytes give the same hash for non-ASCII passwords regardless of server culture.
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
            SHA1 sha = System.Security.Cryptography.SHA1.Create();
            byte[] strHash = sha.ComputeHash(strBytes);

            return strHash;
        }

        private static bool CompareByteArray(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
                return false;

            for (int i = 0; i < array1.Length; i++)
                if (array1[i] != array2[i])
                    return false;

            return true;
        }

        private static byte[] CreateSaltedPassword(byte[] saltValue, byte[] unsaltedPassword)
        {
            // The hash input is the unsalted hash followed by the salt; the result then appends
            // that same salt after the new hash.
            byte[] rawSalted = new byte[unsaltedPassword.Length + saltValue.Length];

            unsaltedPassword.CopyTo(rawSalted, 0);
            saltValue.CopyTo(rawSalted, unsaltedPassword.Length);

            SHA1 sha = System.Security.Cryptography.SHA1.Create();
            byte[] saltedPassword = sha.ComputeHash(rawSalted);

            byte[] dbRep = new byte[saltedPassword.Length + saltValue.Length];
            saltedPassword.CopyTo(dbRep, 0);
            saltValue.CopyTo(dbRep, saltedPassword.Length);

            return dbRep;
        }

        private static bool IsScriptFormat(string format)
        {
            // Trimmed and lower-cased before lookup, so ".ASPX" and " .aspx" are both refused; the
            // format includes its leading dot.
            return Array.IndexOf(scriptFormats, format.Trim().ToLower()) >= 0;
        }

        #endregion


        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="file">文件控件</param>
        /// <param name="baseDIR">文件上传的物理路径(如 "upload/")</param>
        /// <returns>文件名, 服务器会执行的文件类型不保存, 返回空串</returns>
        public static string UploadFile(FileUpload file, string baseDIR)
        {
            //如果没有选择文件，则填写默认的文件名
            string fileName = "default_pic.gif";

            // With no file posted, nothing is saved and the default name is returned.
            if (file.PostedFile.ContentLength > 0)
            {
                string allname = file.PostedFile.FileName;
                // No dot means an empty extension: "readme" gives "" and is saved with no
                // extension.
                int pos = allname.LastIndexOf(".");
                if (pos < 0)
                    pos = allname.Length;
                string format = allname.Substring(pos, allname.Length - pos);
                // An empty string, unlike the default name, tells the caller the file was refused.
                if (IsScriptFormat(format))
                    return "";

                System.DateTime cnow = System.DateTime.Now;
                // The saved name is the day of year, the DateTime's binary value and the byte size
                // concatenated, plus the original extension.
                fileName = cnow.DayOfYear.ToString() + cnow.ToBinary().ToString()+file.PostedFile.ContentLength.ToString()+ format;
                
                //上传文件到指定的相对目录
                file.PostedFile.SaveAs(file.Page.Server.MapPath((baseDIR + fileName).Replace(@"\", @"/")));
            }

            return fileName;
        }

        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <param name="file">文件域名</param>
        /// <param name="baseDIR">上传文件的相对路径</param>
        /// <param name="fileformat">文件类型，传递一个字符串数组，若为空则只拒绝服务器会执行的类型</param>
        /// <param name="defaultimg">默认上传文件名</param>
        /// <returns>返回数组对象 string[5] param 0:文件名(不加后缀) 1:文件随机数名称(已加后缀) 2:文件路径(即baseDIR+fileName) 3:文件大小 文件后缀</returns>
        public static string[] UploadFile(FileUpload file, string baseDIR,string[] fileformat,string defaultimg)
        {
            //如果没有选择文件，则填写默认的文件名
            string fileName = defaultimg;
            string fpath = "";
            string fsize = "";
            string fmt = "";
            string realName = "";
            if (file.PostedFile.ContentLength > 0)
            {
          
                /*
                * 获取文件大小，单位为字节，转化为千字节
                * 获取文件格式
                * 进行文件格式检测
                */
                fsize = (file.PostedFile.ContentLength / 1024).ToString();
                realName = file.PostedFile.FileName;
                // realName keeps only the part between the last backslash and the last dot:
                // "C:\pics\a.b.jpg" gives fmt ".jpg" and realName "a.b"; a bare "photo.png" gives
                // poss -1 and realName "photo".
                int pos = realName.LastIndexOf(".");
                if (pos < 0)
                    pos = realName.Length;
                fmt = realName.Substring(pos);
                int poss = realName.LastIndexOf("\\");
                realName = realName.Substring(poss + 1, pos - poss - 1);
                bool fflag = false;
                // An empty list allows any extension the server would not execute; a non-empty
                // list allows only its entries, trimmed and compared case-insensitively, and the
                // script-type check is then not applied.
                if (fileformat.Length == 0)
                    fflag = !IsScriptFormat(fmt);
                for (int i = 0; i < fileformat.Length; i++)
                {
                    if (fmt.Trim().ToUpper().Equals(fileformat[i].Trim().ToUpper()))
                        fflag = true;
                }
                if (fflag == true)
                {

                    System.DateTime cnow = System.DateTime.Now;
                    fileName = cnow.DayOfYear.ToString() + cnow.ToBinary().ToString() + file.PostedFile.ContentLength.ToString() + fmt;

                    //上传文件到指定的相对目录
                    fpath = baseDIR + fileName;
                    fpath=fpath.Replace(@"\",@"/");
                    file.PostedFile.SaveAs(file.Page.Server.MapPath(fpath));
                  
                }
                else
                    return new string[]{"","","","",""};
            }
            // With no file posted, only index 1 is filled, holding defaultimg.
            return new string[] { realName, fileName, fpath, fsize, fmt };
        }
    }
}
