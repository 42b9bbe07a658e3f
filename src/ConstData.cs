using System;

namespace PELVETRO.Common

{
   public class ConstData
   {
       public const string STRING_NOT_FINISHED_REG_USERID = "not_finished_reg_userid"; //用于页面跳转时没有完成注册的用户id传递
       
    #region Action

       public enum MSGLEVEL
       {
           INFO,
           WARN,
           ERROR,
           FATEL,
           OTHER
       }
       

        public enum RIGHT
        {
            NO_RIGHT = 0,
            READ = 1,       /**bin: 0001*/
            WRITE = 2,      /**bin: 0010*/
            UPDATE = 4,     /**bin: 0100*/
            PRINT = 8,      /**bin: 1000*/
            APPROVE = 16,   /**bin: 10000*/
            DELETE = 32,     /**bin: 100000*/
            REPORTED = 64   /**bin: 1000000*/
        }
        public const string DEFAULT_USER_PHOTO_DIR = "\\userfiles\\image\\userphoto\\";
        public const string DEFAULT_EQUIPMENT_PHOTO_DIR = "\\userfiles\\image\\equipment\\";
        public const string DEFAULT_IMAGE = "default_pic.gif";
        public const string RESULT_UPLOAD_FILE_DIR = "\\userfiles\\result\\";
        public const string CONTENT_UPLOAD_FILE_DIR = "\\userfiles\\content\\";
        public const string TECKDATA_UPLOAD_FILE_DIR = "\\userfiles\\teckdata\\";



        #endregion Action

       #region 更新RSSFEED时使用的常量
        /// <summary>
        /// according the business require,the value of RSS date will be update per an opportunely time
        /// the time will configure in the application 
        /// the tag named UpDateTime
        /// </summary>
        public const string RSSFEED_UPDATE_TIME = "36";

        /// <summary>
        /// 时间触发器,1小时
        /// </summary>
        public const int RSSFEED_GLOBAL_TIMER = 3600*1000;

        /// <summary>
        /// 发布rss期刊时间触发器,1小时
        /// </summary>
        public const int RSS_PUBLISH_GLOBAL_TIMER = 3600 * 1000;

        #endregion
    }
}
