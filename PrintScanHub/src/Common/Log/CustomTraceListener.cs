/*
 * Writes trace output to one log file, opening it for each write and closing it right after, with
 * all file access serialized on a single lock. The constructor resolves the path, TraceEvent
 * filters by a TraceSwitch and prefixes time, process and thread, WriteLine appends a newline, and
 * Write opens the file through EnsureTextWriter. Before opening, CreateFileName moves a file that
 * has grown past MaxSize to a backup name so a fresh file is started. MaxSize and Encoding come
 * from config attributes read on first use.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PrintScanHub.Common.Log
{
    public class CustomTraceListener : TraceListener
    {
        private int _bufferSize = 4096;
        private object _lockObj = new object();

        private TextWriter _stream;
        private Stream _baseStream;
        /// <summary>
        /// Default limit, compared against the file length divided by 1024; a config attribute can
        /// replace it.
        /// </summary>
        private long _maxSize = 10485760;
        private Encoding _encoding = Encoding.Unicode;
        private TraceSwitch TraceSwitch = new TraceSwitch(Constants.TRACE_SWITCH_NAME, Constants.TRACE_SWITCH_DESCRIPTION, Constants.DEFAULT_TRACE_TYPE);

        /// <summary>
        /// Attributes are filled from config after construction, so they are read lazily on first
        /// use of MaxSize or Encoding, and this flag stops a second parse.
        /// </summary>
        private bool _attributeLoaded = false;

        private string _pathFileLog;
        private string PathFileLog { get { return _pathFileLog; } }

        private long MaxSize { get { GetAttribute(); return _maxSize; } }
        private Encoding Encoding { get { GetAttribute(); return _encoding; } }

        /// <summary>
        /// thread safe にするか？
        /// </summary>
        public override bool IsThreadSafe
        {
            // When Trace's global lock is off, a listener reporting thread safety is called
            // without a per-listener lock, so _lockObj does the serializing.
            get { return true; } /* if you do NOT want to be thread-safe then "return false" */
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        /// <param name="PathFileLog"></param>
        public CustomTraceListener(string PathFileLog)
        {
            // A path holding the app-data key has that key replaced by the app base path, and any
            // other path has environment variables expanded; a null path throws here.
            if (PathFileLog.Contains(Constants.KEY_APPDATA_FOLDER))
            {
                _pathFileLog = PathFileLog.Replace(Constants.KEY_APPDATA_FOLDER, AppDataPath.GetBasePath(""));
            }
            else
            {
                _pathFileLog = Environment.ExpandEnvironmentVariables(PathFileLog);
            }
        }

        /// <summary>
        /// ログ出力(trace.axd で出ないやつ)
        /// </summary>
        /// <param name="message">メッセージ</param>
        public override void Write(string message)
        {
            // Each call opens the file, writes and closes it again, so the file is not held
            // between writes; if the open fails the message is dropped without notice.
            lock (_lockObj)
            {
                //出力先ファイルはあるか？
                if (EnsureTextWriter())
                {
                    if (NeedIndent)
                    {
                        WriteIndent();
                    }

                    //出力
                    _stream.Write(message);

                    //コンテキスト破棄
                    Close();
                }
            }
        }

        #region Trace Method

        internal bool ShouldLogTrace(TraceEventType eventType)
        {
            bool shouldLog = true;

            // Only the four switch-backed event types are filtered, and Critical and the activity
            // types fall through with shouldLog still true.
            switch (eventType)
            {
                case TraceEventType.Error:
                    shouldLog = TraceSwitch.TraceError;
                    break;
                case TraceEventType.Warning:
                    shouldLog = TraceSwitch.TraceWarning;
                    break;
                case TraceEventType.Information:
                    shouldLog = TraceSwitch.TraceInfo;
                    break;
                case TraceEventType.Verbose:
                    shouldLog = TraceSwitch.TraceVerbose;
                    break;
            }

            return shouldLog;
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Any message containing the Verbose type name is reclassified as Verbose before
            // filtering. FileLogger.WriteVerbose embeds that name in messages it sends through
            // Trace.TraceError, so those are filtered as Verbose.
            if (message.Contains(TraceEventType.Verbose.ToString()))
            {
                eventType = TraceEventType.Verbose;
            }

            if (!ShouldLogTrace(eventType))
            {
                return;
            }

            // プロセスID とスレッドID もログ出力するようにした。output log with ProcessID and ThreadID
            var outputMessage = DateTime.Now.ToString(Constants.FORMAT_OUTPUT_DATETIME) + Constants.LOG_SPACE +
                eventCache.ProcessId + Constants.LOG_SPACE +
                eventCache.ThreadId + Constants.LOG_SPACE +
                message;

            //出力
            WriteLine(outputMessage);
        }

        #endregion Trace Method

        public override void WriteLine(string message)
        {
            Write(message + Environment.NewLine);
        }

        public override void Close()
        {
            lock (_lockObj)
            {
                // Nulling both fields is what makes EnsureTextWriter open the file again on the
                // next write.
                if (_stream != null)
                {
                    _stream.Close();
                }
                _stream = null;
                _baseStream = null;
            }
        }

        public override void Flush()
        {
            lock (_lockObj)
            {
                if (_stream != null)
                {
                    _stream.Flush();
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 出力先ファイルの用意
        /// </summary>
        /// <returns></returns>
        private bool EnsureTextWriter()
        {
            // Any failure, such as a bad size or encoding attribute or an inaccessible path, is
            // swallowed and reported as false, so Write just skips the message.
            try
            {
                if (string.IsNullOrEmpty(PathFileLog))
                    return false;

                //すでに作成済みのファイルの大きさが定数を超えている場合
                if (_stream != null && ((_baseStream.Length / 1024) > MaxSize))
                {
                    Close();
                }

                if (_stream == null)
                {
                    //ファイル作成と古いファイルのバックショット
                    var logname = CreateFileName();
                    var filepath = Path.GetFullPath(logname);

                    //たぶん StreamWriterに直書き込みするの高速化。
                    var sw = new StreamWriter(filepath, append: true, encoding: Encoding, bufferSize: _bufferSize);
                    _stream = sw;
                    _baseStream = sw.BaseStream;
                }

                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// ディレクトリを作る
        /// </summary>
        /// <param name="dirpath"></param>
        /// <returns></returns>
        private bool CreateDirectory(string dirpath)
        {
            if (!Directory.Exists(dirpath))
            {
                Directory.CreateDirectory(dirpath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ログファイルを作る
        /// </summary>
        private string CreateFileName()
        {
            var path = _pathFileLog;
            var directory = Path.GetDirectoryName(path);

            //ディレクトリがなかったら作る
            CreateDirectory(directory);

            var file = Path.GetFileName(path);

            if (File.Exists(path))
            {
                var fileInfo = new FileInfo(path);
                //最大サイズを超えていたらバックショット
                if (((fileInfo.Length / 1024) > MaxSize))
                {
                    // The backup sits beside the log as the file name plus the backup suffix, and
                    // only one is kept. The previous backup is deleted first because File.Copy
                    // does not overwrite an existing target.
                    var bakname = file + Constants.LOG_BAK;
                    var bakpath = Path.Combine(directory, bakname);

                    //すでにバックショットがあるなら、古いものを削除
                    if (File.Exists(bakpath))
                    {
                        DeleteFile(bakpath);
                    }

                    //一旦コピー →　古いファイルを消す
                    File.Copy(path, bakpath);
                    // If this delete fails the error is swallowed, and the writer then appends to
                    // the oversized file.
                    DeleteFile(path);
                }
            }
            return path;
        }

        /// <summary>
        ///  安全にログファイルを消す
        /// </summary>
        /// <param name="path"></param>
        private void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch
            { }
        }

        protected override string[] GetSupportedAttributes()
        {
            // Declaring these names lets the listener's config element carry the size and encoding
            // attributes; TraceListener rejects undeclared ones.
            return new[] { Constants.LOG_MAX_SIZE, Constants.LOG_ENCODING };
        }

        /// <summary>
        /// ログの最大サイズと文字コードの指定（configファイルから）
        /// </summary>
        private void GetAttribute()
        {
            if (!_attributeLoaded)
            {
                if (Attributes.ContainsKey(Constants.LOG_MAX_SIZE))
                {
                    // long.Parse and GetEncoding throw on bad values, and the flag below is then
                    // not set, so each later access retries the parse.
                    _maxSize = long.Parse(Attributes[Constants.LOG_MAX_SIZE]);
                }

                if (Attributes.ContainsKey(Constants.LOG_ENCODING))
                {
                    _encoding = Encoding.GetEncoding(Attributes[Constants.LOG_ENCODING]);
                }

                _attributeLoaded = true;
            }
        }
    }
}
