using System;



namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    /// <summary>
    /// Request values for the notice service; all are plain strings and none are checked here.
    /// </summary>
    public class ImportantNoticeRequestData
    {
        /// <summary>
        /// 機能IDを取得または設定する。
        /// </summary>
        public string ServiceID { get; set; }

        /// <summary>
        /// 機種IDを取得または設定する。
        /// </summary>
        public string ProductID { get; set; }

        /// <summary>
        /// ファームウェアのバージョンを取得または設定する。
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 対象地域コードを取得または設定する。
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// 言語コードを取得または設定する。
        /// </summary>
        public string Language { get; set; }
    }
}
