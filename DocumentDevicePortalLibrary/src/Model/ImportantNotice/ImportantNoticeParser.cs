/*
 * Defines the JSON data-contract models for important-notice responses and converts one parsed
 * message into an ImportantNotice. ImportantNoticeResponse holds a status and a list of
 * ImportantNoticeModel messages. Each message carries up to ten Appendix blocks, and each Appendix
 * holds up to ten Attr serial-number ranges. CopyToImportantNotice reads the scalar fields, parses
 * the update time, and turns the non-null Attr entries of Appendix01 into SerialNoRange items.
 * BaseModel describes a separate code, message and status shape with a typed timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Net.Http;
using System.Net.Http.Headers;


namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    /// <summary>
    /// Groups the data-contract types as nested public classes. DataMember names give the JSON
    /// keys, and EmitDefaultValue false leaves null members out when serializing.
    /// </summary>
    public class ImportantNoticeParser
    {
        /// <summary>
        /// SerialNoRange の上限数
        /// </summary>
        private const int MAXSERIALNOLIST = 10;

        /// <summary>
        /// Holds no state. The nested model types can be created without an instance of this class.
        /// </summary>
        public ImportantNoticeParser()
        {
        }

        #region JSON

        #region ImportantNotice
        /// <summary>
        /// ImportantNotice のメッセージをパースするモデル
        /// </summary>
        [DataContract]
        public class ImportantNoticeModel
        {
            /// <summary>
            /// メッセージ ID を取得または設定する。
            /// </summary>
            [DataMember(Name = "id", EmitDefaultValue = false)]
            public string ID { get; set; }

            /// <summary>
            /// メッセージの更新日時を取得または設定する。
            /// </summary>
            [DataMember(Name = "updateDatetime", EmitDefaultValue = false)]
            public string UpdateDateTime { get; set; }

            /// <summary>
            /// 重要度を取得または設定する。(none/low/medium/high)
            /// </summary>
            [DataMember(Name = "importance", EmitDefaultValue = false)]
            public string Importance { get; set; }

            /// <summary>
            /// 件名を取得または設定する。
            /// </summary>
            [DataMember(Name = "subject", EmitDefaultValue = false)]
            public string Subject { get; set; }

            /// <summary>
            /// 本文を取得または設定する。
            /// </summary>
            [DataMember(Name = "body", EmitDefaultValue = false)]
            public string Body { get; set; }


            /// <summary>
            /// 関連情報のリンク URL を取得または設定する。
            /// </summary>
            [DataMember(Name = "relatedUrl", EmitDefaultValue = false)]
            public string RelateURL { get; set; }


            /// <summary>
            /// appendix01 を取得または設定する。
            /// ex. SerialNoRanges
            /// </summary>
            [DataMember(Name = "appendix01", EmitDefaultValue = false)]
            public Appendix Appendix01 { get; set; }


            /// <summary>
            /// appendix02 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix02", EmitDefaultValue = false)]
            public Appendix Appendix02 { get; set; }


            /// <summary>
            /// appendix03 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix03", EmitDefaultValue = false)]
            public Appendix Appendix03 { get; set; }


            /// <summary>
            /// appendix04 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix04", EmitDefaultValue = false)]
            public Appendix Appendix04 { get; set; }


            /// <summary>
            /// appendix05 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix05", EmitDefaultValue = false)]
            public Appendix Appendix05 { get; set; }

            /// <summary>
            /// appendix06 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix06", EmitDefaultValue = false)]
            public Appendix Appendix06 { get; set; }


            /// <summary>
            /// appendix07 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix07", EmitDefaultValue = false)]
            public Appendix Appendix07 { get; set; }


            /// <summary>
            /// appendix08 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix08", EmitDefaultValue = false)]
            public Appendix Appendix08 { get; set; }


            /// <summary>
            /// appendix09 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix09", EmitDefaultValue = false)]
            public Appendix Appendix09 { get; set; }


            /// <summary>
            /// appendix10 を取得または設定する。
            /// 現在は、使用しない。
            /// </summary>
            [DataMember(Name = "appendix10", EmitDefaultValue = false)]
            public Appendix Appendix10 { get; set; }



            /// <summary>
            /// JSONから変換した内容を利用する形式にする
            /// </summary>
            /// <returns></returns>
            public ImportantNotice CopyToImportantNotice()
            {
                // Builds a new ImportantNotice from this message's fields. Importance goes through
                // SetImportance and the date through ConvertToDate. Serial ranges are taken only
                // from Appendix01; the other appendix blocks are not read.
                var Result = new ImportantNotice();


                Result.ID = this.ID;
                // A missing or badly formatted update time becomes null instead of throwing.
                Result.UpdateDateTime = this.ConvertToDate(this.UpdateDateTime);
                // The raw importance string is passed on as received, and its mapping is left to
                // ImportantNotice.
                Result.SetImportance(this.Importance);
                Result.RelateURL = this.RelateURL;

                //Appenix1に記載されているか確認
                if (this.Appendix01 != null)
                {
                    // SerialNoRange is assigned only when at least one attribute is present. An
                    // Appendix01 with every attribute null leaves the property as ImportantNotice
                    // initialised it, instead of setting an empty list.
                    if (ValidateAppendix(this.Appendix01))
                    {
                        // A fresh list replaces whatever value the property held before.
                        Result.SerialNoRange = new List<SerialNoRange>();
                        Result.SerialNoRange.AddRange(GetListSerial(this.Appendix01));
                    }
                }

                // Fields the JSON did not include stay null on the result, except those that
                // ImportantNotice sets itself.
                return Result;
            }

            /// <summary>
            /// Returns false only when all ten attributes are null. A single non-null attribute is
            /// enough to pass.
            /// </summary>
            private bool ValidateAppendix(Appendix appendix)
            {
                if ((appendix.Attr1 == null) &&
                    (appendix.Attr2 == null) &&
                    (appendix.Attr3 == null) &&
                    (appendix.Attr4 == null) &&
                    (appendix.Attr5 == null) &&
                    (appendix.Attr6 == null) &&
                    (appendix.Attr7 == null) &&
                    (appendix.Attr8 == null) &&
                    (appendix.Attr9 == null) &&
                    (appendix.Attr10 == null))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Checks the attributes in order from Attr1 to Attr10 and adds one range for each
            /// non-null one, so gaps are skipped. For example, with only Attr1 and Attr3 set, the
            /// list holds two ranges in that order. It can never hold more than ten.
            /// </summary>
            private List<SerialNoRange> GetListSerial(Appendix appendix)
            {
                var Result = new List<SerialNoRange>();

                if (appendix.Attr1 != null)
                {
                    // Each non-null Attr gives exactly one range, even when its From and To are
                    // both null.
                    Result.Add(this.GetSerial(appendix.Attr1));
                }

                if (appendix.Attr2 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr2));
                }

                if (appendix.Attr3 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr3));
                }

                if (appendix.Attr4 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr4));
                }

                if (appendix.Attr5 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr5));
                }

                if (appendix.Attr6 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr6));
                }

                if (appendix.Attr7 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr7));
                }

                if (appendix.Attr8 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr8));
                }

                if (appendix.Attr9 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr9));
                }

                if (appendix.Attr10 != null)
                {
                    Result.Add(this.GetSerial(appendix.Attr10));
                }

                return Result;
            }

            /// <summary>
            /// Copies the two bounds as raw strings, with no trimming, parsing or ordering check.
            /// Wildcards and nulls are passed through for later matching to interpret.
            /// </summary>
            private SerialNoRange GetSerial(Attr attr)
            {
                SerialNoRange Result = new SerialNoRange();
                Result.From = attr.From;
                Result.To = attr.To;

                return Result;
            }



            /// <summary>
            /// 日付の変換を試す
            /// </summary>
            /// <param name="strDate"></param>
            /// <returns></returns>
            private DateTime? ConvertToDate(string strDate)
            {
                // ParseExact throws for null input and for any text that does not match the
                // pattern. The catch turns both into a null result.
                try
                {
                    // Requires a year, month and day, a literal T, then hours, minutes and
                    // seconds, and the closing character, with no fractional seconds.
                    // RoundtripKind keeps the kind that the parse infers instead of converting to
                    // local time.
                    return DateTime.ParseExact(strDate, "yyyy-MM-dd'T'HH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
                }
                catch (Exception)
                {
                }

                // Reached only after a failed parse.
                return null;
            }
        }



        /// <summary>
        /// appendix を取得または設定する。
        /// </summary>
        [DataContract]
        public class Appendix
        {
            /// <summary>
            /// attr1 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr1", EmitDefaultValue = false)]
            public Attr Attr1 { get; set; }


            /// <summary>
            /// attr2 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr2", EmitDefaultValue = false)]
            public Attr Attr2 { get; set; }


            /// <summary>
            /// attr3 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr3", EmitDefaultValue = false)]
            public Attr Attr3 { get; set; }


            /// <summary>
            /// attr4 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr4", EmitDefaultValue = false)]
            public Attr Attr4 { get; set; }


            /// <summary>
            /// attr5 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr5", EmitDefaultValue = false)]
            public Attr Attr5 { get; set; }


            /// <summary>
            /// attr6 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr6", EmitDefaultValue = false)]
            public Attr Attr6 { get; set; }


            /// <summary>
            /// attr7 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr7", EmitDefaultValue = false)]
            public Attr Attr7 { get; set; }


            /// <summary>
            /// attr8 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr8", EmitDefaultValue = false)]
            public Attr Attr8 { get; set; }


            /// <summary>
            /// attr9 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr9", EmitDefaultValue = false)]
            public Attr Attr9 { get; set; }


            /// <summary>
            /// attr10 を取得または設定する。
            /// </summary>
            [DataMember(Name = "attr10", EmitDefaultValue = false)]
            public Attr Attr10 { get; set; }
        }
        /// <summary>
        /// シリアル番号の範囲。
        /// </summary>
        [DataContract]
        public class Attr
        {
            /// <summary>
            /// シリアル番号の開始値を取得または設定する。(null:なし/"*":任意)
            /// </summary>
            [DataMember(Name = "from", EmitDefaultValue = false)]
            public string From { get; set; }

            /// <summary>
            /// シリアル番号の終了値を取得または設定する。(null:なし/"*":任意)
            /// </summary>
            [DataMember(Name = "to", EmitDefaultValue = false)]
            public string To { get; set; }

        }
        /// <summary>
        /// WebAPIのレスポンスをパースするモデル
        /// </summary>
        [DataContract]
        public class ImportantNoticeResponse
        {
            /// <summary>
            /// ステータスを取得または設定する。
            /// </summary>
            [DataMember(Name = "status", EmitDefaultValue = false)]
            public string Status { get; set; }

            /// <summary>
            /// メッセージリストを取得または設定する。
            /// </summary>
            [DataMember(Name = "messages", EmitDefaultValue = false)]
            public List<ImportantNoticeModel> Messages { get; set; }
        }
        #endregion


        #region Base
        /// <summary>
        /// A second response shape carrying code, message, status, user message, help URL, request
        /// ID and time. Unlike ImportantNoticeModel, which keeps its time as a string and parses it
        /// by hand, Timestamp here is a nullable DateTime filled directly by deserialization.
        /// </summary>
        [DataContract]
        public class BaseModel
        {
            /// <summary>
            /// コードを取得または設定する。
            /// </summary>
            [DataMember(Name = "code", EmitDefaultValue = false)]
            public string Code { get; set; }

            /// <summary>
            /// メッセージを取得または設定する。
            /// </summary>
            [DataMember(Name = "message", EmitDefaultValue = false)]
            public string Message { get; set; }

            /// <summary>
            /// ステータスを取得または設定する。
            /// </summary>
            [DataMember(Name = "status", EmitDefaultValue = false)]
            public string Status { get; set; }

            /// <summary>
            /// ユーザー向けメッセージを取得または設定する。
            /// </summary>
            [DataMember(Name = "userMessage", EmitDefaultValue = false)]
            public string UserMessage { get; set; }

            /// <summary>
            /// ヘルプの URL を取得または設定する。
            /// </summary>
            [DataMember(Name = "url", EmitDefaultValue = false)]
            public string URL { get; set; }

            /// <summary>
            /// リクエスト ID を取得または設定する。
            /// </summary>
            [DataMember(Name = "requestId", EmitDefaultValue = false)]
            public string RequestId { get; set; }


            /// <summary>
            /// 時刻を取得または設定する。
            /// </summary>
            [DataMember(Name = "timestamp", EmitDefaultValue = false)]
            public DateTime? Timestamp { get; set; }
        }

        #endregion

        #endregion
    }
}
