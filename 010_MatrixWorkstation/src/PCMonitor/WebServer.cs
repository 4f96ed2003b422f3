/*
 * Serves a generated landing page for the gateway configuration tools that are running. Run
 * creates the page's directory, starts a web server on it, and every 10 s rebuilds the page from
 * the tools found at that moment. The page redirects straight away when there is exactly one tool,
 * lists links when there are several, and shows a message when there are none.
 * WebConfigurationToolAccessor yields a tool only for application types whose configuration tool
 * is the gateway tool, whose file exists and whose process is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text;
using System.Web;
using Matrix.Common;

namespace Matrix.Workstation.PCMonitor
{
    internal static class WebServer
    {
        public static IDisposable Run(IMatrixFileSystem fileSystem, WebConfigurationToolAccessor webConfigurationToolAccessor)
        {
            var webServerDirectory = fileSystem.GetDirectoryName(fileSystem.LiveData.WebConfigurationWebPageFile);
            fileSystem.CreateDirectory(webServerDirectory);
            var server = new Common.WebServer(webServerDirectory);
            server.Start();
            var configurationToolPoll = TaskHelpers.Poll(
                () =>
                {
                    // ToList forces the lazy accessor, so the database and running processes are
                    // checked again on each poll.
                    var content = CreateWebPageContent(webConfigurationToolAccessor.Get().ToList());
                    CreateWebPage(content, fileSystem.LiveData.WebConfigurationWebPageFile);
                }, (int)TimeSpan.FromSeconds(10).TotalMilliseconds);

            // Polling stops before the server does, so the page is no longer rewritten once the
            // server is down.
            return Disposable.Create(
                () =>
                {
                    configurationToolPoll.Dispose();
                    server.Stop();
                });
        }

        private static string CreateWebPageContent(IList<WebConfigurationTool> configurationTools)
        {
            var html = new StringBuilder();
            html.AppendLine("<html>");
            html.AppendLine("<meta http-equiv='Content-Type' content='text/html; charset=utf-8'>");
            if (configurationTools.Count == 1)
            {
                // With exactly one tool, a refresh delay of 0 sends the browser straight to its
                // address, and the body stays empty because neither branch below runs.
                html.AppendLine($"<meta http-equiv='Refresh' content='0;url={configurationTools[0].Address}'>");
            }
            html.AppendLine("<title></title>");
            html.AppendLine("<body>");
            if (configurationTools.Count > 1)
            {
                // Visible text is HTML-encoded. Addresses are built only from an IP and a port, so
                // they are inserted as they are.
                html.AppendLine($"<h2>{HttpUtility.HtmlEncode("Select an application to configure".Translate())}</h2>");
                foreach (var configurationTool in configurationTools)
                {
                    html.AppendLine($"<div><a href='{configurationTool.Address}'>{HttpUtility.HtmlEncode(configurationTool.ApplicationName)}</a></div>");
                }
            }
            else if (configurationTools.Count == 0)
            {
                html.AppendLine($"<h2>{HttpUtility.HtmlEncode("There are no applications available for configuration".Translate())}</h2>");
            }
            html.AppendLine("</body></html>");
            return html.ToString();
        }

        private static void CreateWebPage(string content, string filePath)
        {
            // Overwrites the whole file (append is false) in UTF-8, matching the charset meta tag.
            // Encoding.UTF8 also writes a byte order mark.
            using (var file = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                file.Write(content);
            }
        }
    }


    internal sealed class WebConfigurationToolAccessor
    {
        public WebConfigurationToolAccessor(Common.Db.IMstStatDB mstStatDb, IMatrixFileSystem fileSystem, Common.Ui.IProcess process)
        {
            MstStatDb = mstStatDb;
            FileSystem = fileSystem;
            Process = process;
        }

        private Common.Db.IMstStatDB MstStatDb { get; }
        private IMatrixFileSystem FileSystem { get; }
        private Common.Ui.IProcess Process { get; }

        public IEnumerable<WebConfigurationTool> Get()
        {
            foreach (var _appType in MstStatDb.GetAppTypes())
            {
                if (_appType.ConfigToolExeName == "GatewayConfigTool.exe")
                {
                    // The application type id is cast to the interop enum to find the executable's
                    // location.
                    var appFile = FileSystem.Applications.GetApplicationFile((Common.Interop.LdcSharedKernel.AppType)_appType.Id, _appType.ExecutableName);
                    if (FileSystem.FileExists(appFile) && Process.IsProcessRunning(_appType.ExecutableName))
                    {
                        // The port is the HTTP base port plus the application type id; for
                        // example, were the base 8000, id 12 would give port 8012.
                        var ipAddress = IPHelper.ToString(IPHelper.LocalHostIP);
                        yield return new WebConfigurationTool(
                            _appType.Name,
                            $"http://{ipAddress}:{Common.Interop.LdcSharedKernel.Constants.HttpBasePort + _appType.Id}");
                    }
                }
            }
        }
    }


    internal sealed class WebConfigurationTool
    {
        public WebConfigurationTool(string applicationName, string address)
        {
            ApplicationName = applicationName;
            Address = address;
        }

        public string ApplicationName { get; }
        public string Address { get; }
    }
}
