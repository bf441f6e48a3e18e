/*
 * Integration tests that launch the web example through its start.sh on a port the OS has just
 * reported free, then fetch pages over HTTP and check the chart markup. WebExampleHost is an xUnit
 * class fixture: its constructor runs once before the tests in WebControlTests, and its Dispose
 * runs start.sh stop with the same PORT and RUN values, so the stop reaches the same server. The
 * tests compare the number of data rows read from sales.csv with the image map areas and the Flash
 * XML bars, and use it to predict the last postback argument.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

/// <summary>
/// Starts the web example with its own start.sh (fastcgi-mono-server4 behind nginx) on a free
/// port, and stops it after the tests.
/// </summary>
public class WebExampleHost : IDisposable
{
    public string Dir;
    public string Url;
    public int Rows;
    private int port;
    private string run;

    public WebExampleHost()
    {
        Dir = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries' directory one parent at a time until one holds
        // examples/web/start.sh; if no ancestor does, the walk runs out of parents and ends in an
        // exception.
        while (!File.Exists(Path.Combine(Dir, "examples", "web", "start.sh")))
            Dir = Path.GetDirectoryName(Dir.TrimEnd('/'));
        Dir = Path.Combine(Dir, "examples", "web");
        // Subtracts the first line as the header, so a header plus 5 data lines gives Rows = 5.
        Rows = File.ReadAllLines(Path.Combine(Dir, "App_Data", "sales.csv")).Length - 1;
        // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so nginx
        // can take that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        run = Path.Combine(Path.GetTempPath(), "chartcontrol-web-test-" + port);
        Url = "http://127.0.0.1:" + port + "/";
        startScript("");
    }

    private void startScript(string argument)
    {
        ProcessStartInfo info = new ProcessStartInfo("bash", "start.sh " + argument);
        info.WorkingDirectory = Dir;
        info.UseShellExecute = false;
        // start.sh gets the port and run directory through environment variables rather than
        // arguments.
        info.EnvironmentVariables["PORT"] = port.ToString();
        info.EnvironmentVariables["RUN"] = run;
        Process process = Process.Start(info);
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new Exception("start.sh " + argument + " failed");
    }

    public void Dispose()
    {
        startScript("stop");
    }
}

public class WebControlTests : IClassFixture<WebExampleHost>
{
    private WebExampleHost host;

    public WebControlTests(WebExampleHost host)
    {
        this.host = host;
    }

    [Fact]
    public void ImageWithMap()
    {
        WebClient client = new WebClient();
        string page = client.DownloadString(host.Url);
        string src = Regex.Match(page, "<img id=\"chart\" src=\"(TempGraph/\\d+\\.jpeg)\" [^>]*usemap=\"#chart_map\"").Groups[1].Value;
        Assert.True(File.Exists(Path.Combine(host.Dir, src)));
        byte[] jpeg = client.DownloadData(host.Url + src);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, new byte[] { jpeg[0], jpeg[1] });
        Assert.Equal(host.Rows, Regex.Matches(page, "<area shape=\"rect\" coords=\"\\d+,\\d+,\\d+,\\d+\" title=\"\\w+\" [^>]*href=\"javascript:__doPostBack").Count);
    }

    [Fact]
    public void ClickRaisesEvent()
    {
        WebClient client = new WebClient();
        string page = client.DownloadString(host.Url + "Default.aspx?type=4");
        NameValueCollection form = new NameValueCollection();
        // Copies every hidden field back into the form, HTML-decoded because the page escapes
        // attribute values.
        foreach (Match field in Regex.Matches(page, "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
            form[field.Groups[1].Value] = WebUtility.HtmlDecode(field.Groups[2].Value);
        // Postback calls in area hrefs quote their arguments as &#39;, so the pattern matches the
        // encoded quotes.
        MatchCollection areas = Regex.Matches(page, "__doPostBack\\(&#39;(\\w+)&#39;,&#39;([^&]+)&#39;\\)");
        Match last = areas[areas.Count - 1];
        form["__EVENTTARGET"] = last.Groups[1].Value;
        form["__EVENTARGUMENT"] = last.Groups[2].Value;
        // The last area's argument ends in the index of the last CSV row, for example Rows = 5
        // gives ...|cost|4.
        Assert.Matches("^\\w+\\|cost\\|" + (host.Rows - 1) + "$", form["__EVENTARGUMENT"]);
        string reply = Encoding.UTF8.GetString(client.UploadValues(host.Url + "Default.aspx?type=4", form));
        Assert.Contains("<span id=\"lastClick\">" + form["__EVENTARGUMENT"] + "</span>", reply);
    }

    [Fact]
    public void FlashXml()
    {
        WebClient client = new WebClient();
        string page = client.DownloadString(host.Url + "?flash=1");
        Assert.Contains("<object id=\"chart\" type=\"application/x-shockwave-flash\" data=\"chart.swf\"", page);
        // The flashvars value carries the XML path URL-encoded; leading slashes are trimmed so it
        // joins Url, which already ends in '/'.
        string xml = WebUtility.UrlDecode(Regex.Match(page, "<param name=\"flashvars\" value=\"xml=([^\"]+\\.xml)\"").Groups[1].Value);
        XmlDocument document = new XmlDocument();
        document.LoadXml(client.DownloadString(host.Url + xml.TrimStart('/')));
        Assert.Equal(host.Rows, document.SelectNodes("//bar[starts-with(@url, 'javascript:__doPostBack')]").Count);
    }
}
