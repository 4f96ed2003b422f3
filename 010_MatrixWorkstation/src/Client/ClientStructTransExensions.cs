/*
 * Turns a failed transaction's result code into a translated message for the user, reading extra
 * detail from the response payload for two of the codes.
 */
using System.Text;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// Provides useful extensions for ClientStructTrans.
    /// </summary>
    internal static class ClientStructTransExensions
    {
        /// <summary>
        /// Returns null for any result code not listed, so callers must handle a null message.
        /// </summary>
        public static string GetErrorMessage(this ClientStructTrans source)
        {
            switch (source.ResultCode)
            {
                case ProtEnumTransResultEnum.kErrInvalidMessage:
                    return "Command could not be delivered. %1".Translate(
                        "Invalid message".Translate());
                case ProtEnumTransResultEnum.kErrNoDstNode:
                    return "Command could not be delivered. %1".Translate(
                        "No destination node exists.".Translate());
                case ProtEnumTransResultEnum.kErrNoResqProt:
                    return "No Response.".Translate();
                case ProtEnumTransResultEnum.kErrIsNodeFault:
                    return "Command could not be delivered. The node is in fault.".Translate();
                case ProtEnumTransResultEnum.kErrExecFailIo:
                    {
                        // The response payload carries the reason text, read as Unicode with
                        // kRespSize passed to GetUnicode.
                        var reader = new MatrixTcpProtocolReader(source.RespProt);
                        return "Command could not be delivered. %1".Translate(reader.GetUnicode((int)PchlimEnum.kRespSize));
                    }
                case ProtEnumTransResultEnum.kErrNodeExecFail:
                    return "Command could not be executed.".Translate();
                case ProtEnumTransResultEnum.kErrNCAppInControl:
                    {
                        var reader = new MatrixTcpProtocolReader(source.RespProt);
                        var sb = new StringBuilder();
                        // The payload is read in order. First come kAddrFormSize address bytes
                        // joined by dots, with no dot before the first, so 10, 0, 5 gives 10.0.5.
                        // Then one byte gives the application type.
                        for (int i = 0; i < (int)AddrFormEnum.kAddrFormSize; i++)
                        {
                            sb.Append(i == 0 ? "" : ".").Append(reader.GetByteValue());
                        }

                        var application = new MatrixApplication((AppType)reader.GetByteValue());
                        // Both inserts go at position 0, so the message is built back to front:
                        // the denial text, then "<short name> on ", the address, and finally " has
                        // control.".
                        sb.Insert(0, application.ShortName + " " + "on".Translate() + " ").Append(" " + "has control.".Translate());
                        sb.Insert(0, "denied because you don't have node control.".Translate() + "  ");

                        return sb.ToString();
                    }

                default:
                    return null;
            }
        }
    }
}
