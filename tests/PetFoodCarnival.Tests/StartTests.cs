/*
 * Boots the game from ApplicationScene and checks what a start leaves behind. A first start goes
 * to HomeScene, clears the first-run and video flags and logs the title sound but not the
 * interstitial, while a later start logs the interstitial. A loopback HTTP server set up as
 * HttpClient's proxy answers the game's request with a Christmas window, which replaces the stored
 * one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    private static string Boot()
    {
        return Output(() =>
        {
            new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
            // Four seconds of engine time, run inside Output so everything the start sequence logs
            // comes back as one string.
            Engine.Run(4f);
        });
    }

    [Fact]
    public void FirstStartLoadsHomeSceneAndClearsFreePlay()
    {
        UserData.Instance.SetValue("House:P004_video_done", true);

        string log = Boot();

        Assert.Equal("HomeScene", Application.loadedLevelName);
        Assert.Equal(0, PlayerPrefs.GetInt("isFirstRunAfterInstall", 1));
        Assert.False((bool)UserData.Instance.GetValue("House:P004_video_done", false));
        Assert.Contains("Audio/titlesound", log);
        Assert.DoesNotContain("show chart boost integration.", log);
    }

    [Fact]
    public void LaterStartShowsTheInterstitial()
    {
        PlayerPrefs.SetInt("isFirstRunAfterInstall", 0);

        string log = Boot();

        Assert.Equal("HomeScene", Application.loadedLevelName);
        Assert.Contains("show chart boost integration.", log);
    }

    [Fact]
    public void DownloadedChristmasWindowReplacesTheDefault()
    {
        DateTime from = DateTime.Now.AddDays(2), to = DateTime.Now.AddDays(3);
        string window = from.ToString("MMdd") + "-" + to.ToString("MMdd");
        // Port 0 lets the system pick a free port, read back from LocalEndpoint to build the proxy
        // address.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Task serve = Task.Run(() =>
        {
            using (TcpClient client = server.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                new StreamReader(stream).ReadLine();
                // Content-Length counts the window's characters, which match its bytes in ASCII:
                // four digits, a dash and four digits give 9.
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + window.Length + "\r\nConnection: close\r\n\r\n" + window);
                stream.Write(reply, 0, reply.Length);
            }
        });
        IWebProxy oldProxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        try
        {
            // A window from yesterday to tomorrow makes today Christmas, so the false result later
            // shows the downloaded window replaced this one.
            Common.SetChristmasDay(DateTime.Now.AddDays(-1).ToString("MMdd") + "-" + DateTime.Now.AddDays(1).ToString("MMdd"));
            Assert.True(Common.IsChristmasDay());

            new GameObject("ApplicationScene").AddComponent<ApplicationScene>();
            Stopwatch watch = Stopwatch.StartNew();
            while ((string)UserData.Instance.GetValue("ChristmasDay", string.Empty) == string.Empty && watch.Elapsed.TotalSeconds < 10)
            {
                Engine.Step();
            }

            Assert.Equal(window, UserData.Instance.GetValue("ChristmasDay", string.Empty));
            Assert.False(Common.IsChristmasDay());
            serve.Wait();
        }
        finally
        {
            HttpClient.DefaultProxy = oldProxy;
            server.Stop();
        }
    }
}
