/*
 * Supports file transfers: it gathers client certificates, measures byte ranges, prepares local
 * folders and partial files for resumed downloads, checks whether a local copy already matches the
 * remote file, hashes files, runs progress callbacks that can stop a transfer, and tears the
 * object down. Resuming depends on the partial path, built from the target path.
 * UpdateResumeOffset reads that file's size into RangeStart, and DeletePartialFile removes the
 * file. The two ReportProgress overloads send download and upload progress to callbacks and turn
 * any non-default returned status into an exception. ThrowIfDisposed and Dispose share the flag
 * c5b08a6d820359a156d61c35c42dcc404, which Dispose assigns last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Net;
using System.Web;
using System.Security.Cryptography;

namespace Localization
{
    internal sealed partial class FtpClient : VelriVia.IComm, IBinaryMessenger, System.IDisposable
    {
        /// <summary>
        /// Each member is a separate bit, so options combine with bitwise OR; for example,
        /// Encrypted | Chunked is 5, and a bitwise AND tests for each option.
        /// </summary>
        [System.Flags()]
        enum TransferOptions : short
        {
            None = 0,
            Encrypted = 1,
            Compressed = 2,
            Chunked = 4,
        }

        /// <summary>
        /// Merges certificates held in c49119344e1aa2a58a1b657233aed212a with certificates from the
        /// store named by c46bae43137ba0f5a49835b2ae561fa23. If c1b6fd3bba33a3febfd9862f230a93671
        /// is set, only the first store certificate whose FriendlyName matches it is taken. Callers
        /// get null, not an empty collection, when the total does not exceed the threshold from
        /// ConstantTable.Get(3204).
        /// </summary>
        System.Security.Cryptography.X509Certificates.X509Certificate2Collection GetClientCertificates()
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
            if (c49119344e1aa2a58a1b657233aed212a != (object) null)
            {
                certificates.AddRange(c49119344e1aa2a58a1b657233aed212a);
            }

            if (!string.IsNullOrEmpty(c46bae43137ba0f5a49835b2ae561fa23))
            {
                System.Security.Cryptography.X509Certificates.X509Store store = new System.Security.Cryptography.X509Certificates.X509Store(c46bae43137ba0f5a49835b2ae561fa23);
                store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                // The store's contents are used only when its count exceeds the threshold from
                // ConstantTable.Get(3200). Otherwise the store is opened and closed and nothing is
                // added.
                if (store.Certificates.Count > (int)ConstantTable.Get(3200))
                {
                    if (string.IsNullOrEmpty(c1b6fd3bba33a3febfd9862f230a93671))
                    {
                        certificates.AddRange(store.Certificates);
                    }
                    else
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;
                        System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            certificate = enumerator.Current;
                            // string.Equals here is an ordinal, case-sensitive comparison. The
                            // break keeps later certificates with the same friendly name out of
                            // the collection.
                            if (certificate.FriendlyName.Equals(c1b6fd3bba33a3febfd9862f230a93671))
                            {
                                int index = certificates.Add(certificate);
                                break;
                            }
                        }
                    }
                }
                // The store is closed only after the certificates it supplied have been added to
                // the collection.
                store.Close();
            }

            if (certificates.Count > (int)ConstantTable.Get(3204))
            {
                return certificates;
            }
            return null;
        }

        /// <summary>
        /// Works out the length of a byte range from an optional start and end. If no start is
        /// given, the start comes from ConstantTable.Get(3212). If no end is given and the start is
        /// not below the threshold, the length stays at the value from ConstantTable.Get(3208).
        /// </summary>
        static long GetRangeLength(long? rangeStart, long? rangeEnd)
        {
            long length = (long)ConstantTable.Get(3208);
            long start, end;
            long? startValue = rangeStart;
            start = startValue.HasValue ? startValue.GetValueOrDefault() : (long)ConstantTable.Get(3212);
            // When the start falls below the threshold, only an open-ended range is accepted. An
            // end value in that case throws.
            if (start < (long)ConstantTable.Get(3216))
            {
                if (rangeEnd.HasValue)
                {
                    throw RangeExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(55552)));
                }
                else
                {
                    // The length is the size of the start value; for example, a start of -500 that
                    // reaches this line yields 500.
                    length = System.Math.Abs(rangeStart.Value);
                }
            }
            else if (rangeEnd.HasValue)
            {
                end = rangeEnd.Value;
                // An end equal to the start minus the offset from ConstantTable.Get(3220) is
                // handled as a special case with a fixed length instead of an error.
                if (end == start - (long)ConstantTable.Get(3220))
                {
                    length = (long)ConstantTable.Get(3224);
                }
                else if (end < (long)ConstantTable.Get(3228))
                {
                    throw RangeExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(55552)));
                }
                else
                {
                    // The length is the end plus the offset from ConstantTable.Get(3232) minus the
                    // start. An end lying too far before the start gives a length below the
                    // ConstantTable.Get(3236) limit and is rejected.
                    length = end + (long)ConstantTable.Get(3232) - start;
                    if (length < (long)ConstantTable.Get(3236))
                    {
                        throw RangeExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(55552)));
                    }
                }
            }

            return length;
        }

        /// <summary>
        /// A null or empty directory falls back to LocalStoragePath and is returned without being
        /// created. Any other missing directory is created, including missing parent folders,
        /// before it is returned.
        /// </summary>
        static string GetStorageDirectory(string directory)
        {
            string result = directory;
            if (string.IsNullOrEmpty(result))
            {
                result = LocalStoragePath;
            }
            else if (!System.IO.Directory.Exists(result))
            {
                System.IO.DirectoryInfo created = System.IO.Directory.CreateDirectory(result);
            }
            return result;
        }

        /// <summary>
        /// Creates the folder part of filePath, with any missing parent folders, so a later
        /// File.Create or File.Open on that path does not fail for lack of a directory.
        /// </summary>
        static void EnsureParentDirectory(string filePath)
        {
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
            {
                System.IO.DirectoryInfo created = System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));
            }
        }

        /// <summary>
        /// RangeStart is reset before the check, so an offset left from an earlier transfer is not
        /// reused when no partial file exists. If a partial file of 4096 bytes exists, RangeStart
        /// becomes 4096 and the download continues after the bytes already on disk.
        /// </summary>
        static void UpdateResumeOffset(ClientOptions options)
        {
            options.RangeStart = (long?)ConstantTable.Get(3240);
            string partialPath = GetPartialPath(options);
            if (!string.IsNullOrEmpty(partialPath))
            {
                if (System.IO.File.Exists(partialPath))
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(partialPath);
                    options.RangeStart = (long?)info.Length;
                }
            }
        }

        /// <summary>
        /// When FileName is empty, GetPartialPath returns null. File.Exists returns false for null,
        /// so nothing is deleted.
        /// </summary>
        static void DeletePartialFile(ClientOptions options)
        {
            string partialPath = GetPartialPath(options);
            if (System.IO.File.Exists(partialPath))
            {
                System.IO.File.Delete(partialPath);
            }
        }

        /// <summary>
        /// Returns an exception only when the IOException message contains the text mapped from key
        /// 55704. Otherwise it returns null, which tells callers such as ComputeFileHash to rethrow
        /// the original exception unchanged.
        /// </summary>
        static VelriVia.DownloadFileInUseException CreateFileInUseException(System.IO.IOException exception, string filePath)
        {
            if ((exception == null) || exception.Message == null || (!exception.Message.Contains(ResourceKeyMap.GetKey(55704))))
            {
                return null;
            }
            return IoExceptionFactory.Create(string.Format(ResourceLookup.GetString(ResourceKeyMap.GetKey(55719)), (object) filePath), exception);
        }

        /// <summary>
        /// Only one path returns the ConstantTable.Get(3312) result. On that path the target file
        /// exists, the expected FileSize exceeds the threshold, the local length equals FileSize,
        /// and the local UTC write time is not earlier than LastModifiedUtc. Every other case falls
        /// through to the ConstantTable.Get(3316) result.
        /// </summary>
        static bool IsFileUpToDate(ClientOptions options)
        {
            if (!string.IsNullOrEmpty(options.FileName))
            {
                string targetPath = System.IO.Path.Combine(options.LocalDirectory, options.FileName);
                if (System.IO.File.Exists(targetPath))
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(targetPath);
                    if (options.FileSize > (long)ConstantTable.Get(3308))
                    {
                        if (info.Length == options.FileSize)
                        {
                            if (DateTimeComparerOrEqual.IsNotEarlier(info.LastWriteTimeUtc, options.LastModifiedUtc))
                            {
                                return ConstantTable.Get(3312) != 0;
                            }
                        }
                    }
                }
            }

            return ConstantTable.Get(3316) != 0;
        }

        static void CreateEmptyFile(string filePath)
        {
            // File.Create truncates an existing file, so the result is always zero length. The
            // attributes are set only after the handle is closed.
            using (System.IO.FileStream stream = System.IO.File.Create(filePath))
                stream.Close();
            System.IO.File.SetAttributes(filePath, (System.IO.FileAttributes)ConstantTable.Get(3320));
        }

        /// <summary>
        /// Hashes the whole file with MD5 while it is open for reading. An IOException from opening
        /// or reading is converted to a file-in-use exception when its message matches. Any other
        /// IOException is rethrown with a bare throw, which keeps its stack trace.
        /// </summary>
        static byte[] ComputeFileHash(string filePath)
        {
            using (System.Security.Cryptography.MD5 hasher = System.Security.Cryptography.MD5.Create())
            {
                try
                {
                    using (System.IO.FileStream stream = System.IO.File.OpenRead(filePath))
                    {
                        return hasher.ComputeHash(stream);
                    }
                }
                catch (System.IO.IOException exception)
                {
                    VelriVia.DownloadFileInUseException inUseException = CreateFileInUseException(exception, filePath);
                    if (inUseException != null)
                    {
                        throw inUseException;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same empty-FileName rule as GetPartialPath, so the target path and the partial
        /// path are either both null or both in LocalDirectory.
        /// </summary>
        static string GetTargetPath(ClientOptions options)
        {
            if (!string.IsNullOrEmpty(options.FileName))
            {
                return System.IO.Path.Combine(options.LocalDirectory, options.FileName);
            }
            return null;
        }

        static string GetPartialPath(ClientOptions options)
        {
            if (!string.IsNullOrEmpty(options.FileName))
            {
                // The partial file sits beside the target file, with the suffix from key 52736
                // added to the file name.
                return System.IO.Path.Combine(options.LocalDirectory, StringConcatenator.Concatenate(options.FileName, ResourceKeyMap.GetKey(52736)));
            }
            return null;
        }

        /// <summary>
        /// Decides whether another progress callback is due. If enough time has passed since
        /// lastReportTime, measured against DateTime.Now, the time test alone decides. Otherwise,
        /// when totalLength exceeds the threshold, the scaled percentage of the current position is
        /// compared with the scaled percentage of the latest step. The totalLength check guards the
        /// divisions.
        /// </summary>
        static bool ShouldReportProgress(System.DateTime lastReportTime, long previousPosition, long currentPosition, long totalLength)
        {
            bool result = ConstantTable.Get(3324) != 0;
            int deltaPercent, currentPercent;
            if (DateTimeSubtractor.SubtractDates(System.DateTime.Now, lastReportTime).Ticks / (long)ConstantTable.Get(3328) >= ConstantTable.Get(3332))
            {
                result = ConstantTable.Get(3336) != 0;
            }
            else if (totalLength > (long)ConstantTable.Get(3340))
            {
                deltaPercent = (int)((currentPosition - previousPosition) * (double)ConstantTable.Get(3344) / totalLength);
                currentPercent = (int)(currentPosition * (double)ConstantTable.Get(3348) / totalLength);
                result = currentPercent > deltaPercent;
            }

            return result;
        }

        static void ReportProgress(ClientOptions options, string filePath, System.IO.FileStream stream)
        {
            VelriVia.DownloadStatus status = (VelriVia.DownloadStatus)ConstantTable.Get(3352);
            if (options != (object) null)
            {
                // Flushing pushes buffered bytes to disk before the callback runs, so the file
                // matches the position being reported.
                if (stream != (object) null)
                    stream.Flush();
                try
                {
                    // Without a stream, the position reported is TotalLength itself.
                    status = DownloadEngine.Notify(options.Callback, stream != (object) null ? stream.Position : options.TotalLength, options.TotalLength, options.UserState, LastExceptionHolder.LastException);
                }
                catch (System.Exception exception)
                {
                    // A failure thrown inside the user's callback is wrapped, so callers see one
                    // download exception type.
                    throw DownloadExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(55812)), exception);
                }
                if (status != default(VelriVia.DownloadStatus))
                {
                    // For the status matching ConstantTable.Get(3356), the stream is closed before
                    // the file is deleted, because an open handle would block the delete. Every
                    // non-default status then throws, with the message chosen by the
                    // ConstantTable.Get(3360) comparison.
                    if (status == (VelriVia.DownloadStatus)ConstantTable.Get(3356))
                    {
                        if (stream != (object) null)
                            CloseStream(stream);
                        System.IO.File.Delete(filePath);
                    }
                    throw DownloadStatusExceptionFactory.Create(status == (VelriVia.DownloadStatus)ConstantTable.Get(3360) ? ResourceLookup.GetString(ResourceKeyMap.GetKey(55940)) : ResourceLookup.GetString(ResourceKeyMap.GetKey(55883)));
                }
            }
        }

        /// <summary>
        /// Upload version of progress reporting. When the callback throws or returns a non-default
        /// status, the web request is aborted and the error is stored in state.Error before it is
        /// thrown, so other code holding the same state can see why the upload ended.
        /// </summary>
        static void ReportProgress(AsyncTaskState state, string filePath, System.IO.FileStream stream)
        {
            VelriVia.UploadStatus status = (VelriVia.UploadStatus)ConstantTable.Get(3364);
            if (state != (object) null)
            {
                try
                {
                    status = UploadEngine.Notify(state.Callback, stream != (object) null ? stream.Position : state.ContentLength, state.ContentLength, state.UserState, LastExceptionHolder.LastException);
                }
                catch (System.Exception exception)
                {
                    if (state.WebRequest != null)
                        state.WebRequest.Abort();
                    state.Error = DownloadExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(55993)), exception);
                    throw state.Error;
                }
                if (status != default(VelriVia.UploadStatus))
                {
                    if (state.WebRequest != null)
                        state.WebRequest.Abort();
                    state.Error = UploadExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(56060)));
                    throw state.Error;
                }
            }
        }

        /// <summary>
        /// Walks filePath one character at a time and returns the ConstantTable.Get(3376) result at
        /// the first character at or above the ConstantTable.Get(3372) code. If none is found, it
        /// returns the ConstantTable.Get(3384) result. filePath must not be null, since ToCharArray
        /// is called on it.
        /// </summary>
        static bool ContainsExtendedCharacters(string filePath)
        {
            char[] characters = filePath.ToCharArray();
            int index = ConstantTable.Get(3368);
            while (index < (int)CharArrayLengthHelper.GetCharArrayLength(characters))
            {
                if (characters[index] >= ConstantTable.Get(3372))
                {
                    return ConstantTable.Get(3376) != 0;
                }
                index += ConstantTable.Get(3380);
            }

            return ConstantTable.Get(3384) != 0;
        }

        /// <summary>
        /// The disposed flag is tested first. When both flags are set, the caller gets
        /// ObjectDisposedException, which names the runtime type, and not the second exception.
        /// </summary>
        void ThrowIfDisposed()
        {
            if (c5b08a6d820359a156d61c35c42dcc404)
            {
                throw new System.ObjectDisposedException(GetType().Name, ResourceLookup.GetString(ResourceKeyMap.GetKey(56113)));
            }
            if (cdd750217a057b18f3bdb75db5418aa79)
            {
                throw DisposedExceptionFactory.Create(ResourceLookup.GetString(ResourceKeyMap.GetKey(50978)));
            }
        }

        /// <summary>
        /// Callback shapes that take a RequestContext and a connection stream. The writer also
        /// receives the request bytes.
        /// </summary>
        private delegate void RequestWriter(RequestContext reqresp, Stream tcpStream, byte[] requestData);
        private delegate void ResponseReader(RequestContext reqresp, Stream tcpStream);

        static void CloseTcpClient(System.Net.Sockets.TcpClient client)
        {
            client.Close();
        }

        static void CloseResponse(System.Net.HttpWebResponse response)
        {
            response.Close();
        }

        /// <summary>
        /// Calls both Close and Dispose on the stream.
        /// </summary>
        static void CloseStream(System.IO.Stream stream)
        {
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Passes ConstantTable.Get(3388) != 0 as the disposing argument.
        /// </summary>
        public void Dispose()
        {
            Dispose(ConstantTable.Get(3388) != 0);
        }

        void Dispose(bool disposing)
        {
            // Once the flag is set, repeated calls return at once, so the fields are released at
            // most once.
            if (c5b08a6d820359a156d61c35c42dcc404)
            {
                return;
            }
            if (disposing)
            {
                if (cab4ff43a0b6942d6aeb2aeb3761ce1fb != null)
                {
                    cab4ff43a0b6942d6aeb2aeb3761ce1fb.Dispose();
                    // After disposal, the field is pointed at SecurePasswordHolder.SecurePassword
                    // so it no longer refers to the disposed object.
                    cab4ff43a0b6942d6aeb2aeb3761ce1fb = SecurePasswordHolder.SecurePassword;
                }
                if (c9e39875b40a8a8eebcada7ebedc2d674 != null)
                {
                    // This field is replaced with SignalHolder.CompletionSignal without being
                    // disposed first.
                    c9e39875b40a8a8eebcada7ebedc2d674 = SignalHolder.CompletionSignal;
                }
            }

            // The flag is set only after the fields are released, and from then on ThrowIfDisposed
            // rejects every call.
            c5b08a6d820359a156d61c35c42dcc404 = ConstantTable.Get(3392) != 0;
            System.GC.SuppressFinalize(this);
        }
    }
}
