/*
 * Checks the services around play: how often ads run, and that the message waiting behind an ad
 * request is passed on every time; the country lookup that ads wait for; leaderboard sign-in; the
 * share button; and the geolocation HTTP query. State from earlier launches is seeded through
 * PlayerPrefs before the game starts. Messages go out on Messenger, and Step advances frames. The
 * two counters are filled by listeners that CountAdMessages registers once the game is set up. The
 * geolocation test answers from a one-shot loopback TCP server on a background task, and StepUntil
 * polls for its result.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SollaVik;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.UI;

namespace Game.Tests
{
    public class ServiceTests : UiTest
    {
        /// <summary>
        /// panels counts every CShowPanel, so it shows whether the message queued behind an ad
        /// request went through. reloads counts only CLoadLevel with CURRENT status, so it shows
        /// whether an ad actually ran.
        /// </summary>
        private int panels, reloads;
        /// <summary>
        /// One request is reused for every dispatch. Its nextMessage is a CShowPanel, so panels
        /// should rise by exactly one per dispatch whether or not an ad plays.
        /// </summary>
        private readonly CShowAd showAd = new CShowAd { nextMessage = new CShowPanel(null, UIPanelType.DEFAULT) };

        private void CountAdMessages()
        {
            Messenger.AddListener<CShowPanel>(msg => panels++);
            // An ad that ran reloads the level through the ads stand-in's callback.
            Messenger.AddListener<CLoadLevel>(msg => { if (msg.type == GenericStatus.CURRENT) reloads++; });
        }

        /// <summary>Runs frames until the condition holds, waiting for real time too (HTTP runs in the background).</summary>
        private static void StepUntil(Func<bool> done)
        {
            // Gives up after 400 passes. At 25 ms of sleep each, that is about ten seconds of real
            // time plus frame time.
            for (int i = 0; i < 400 && !done(); i++)
            {
                Step(Frame);
                Thread.Sleep(25);
            }
            // Fails the test if the condition never held within the bound, instead of returning
            // quietly.
            Assert.True(done());
        }

        [Fact]
        public void AdsPlayAfterTheFreeRequestsAndAMinuteApartAndThePendingMessageAlwaysFollows()
        {
            // A country was stored by an earlier launch's lookup, and the first ad group drawn.
            PlayerPrefs.SetString("SB_COUNTRY", "SE");
            PlayerPrefs.SetInt("SB_AD_GROUP", 0);
            Boot();
            CountAdMessages();

            for (int i = 0; i < 3; i++) Messenger.Dispatch(showAd);
            Assert.Equal(3, panels);
            Assert.Equal(0, reloads); // two free requests, then no ad ready

            // Marking the first group's placement ready with a Finished result lets the fourth
            // request play an ad. The finished ad shows up here as one CURRENT reload.
            Advertisement.SetReadyForTests("group1", ShowResult.Finished);
            Messenger.Dispatch(showAd);
            Assert.Equal(1, reloads);
            Assert.Equal(4, panels);

            // The placement stays ready, so only the wait holds ads back. 30 s after the last ad
            // is under the minute, so no ad plays. Another 31 s makes it 61 s, past the minute,
            // and the next request plays one.
            Step(30);
            Messenger.Dispatch(showAd);
            Assert.Equal(1, reloads);
            Assert.Equal(5, panels);

            Step(31);
            Messenger.Dispatch(showAd);
            Assert.Equal(2, reloads);
            Assert.Equal(6, panels);
        }

        [Fact]
        public void TheSecondAdGroupPlaysAnAdOnEverySecondRequestPastTheWait()
        {
            PlayerPrefs.SetString("SB_COUNTRY", "SE");
            // Group 1 draws from the group2 placement, which is marked ready before Boot.
            PlayerPrefs.SetInt("SB_AD_GROUP", 1);
            Advertisement.SetReadyForTests("group2", ShowResult.Finished);
            Boot();
            CountAdMessages();

            // Requests one and two are free and the third plays an ad: one reload, three panels.
            for (int i = 0; i < 3; i++) Messenger.Dispatch(showAd);
            Assert.Equal(1, reloads); // two free requests, then an ad

            // With the 61 s wait over, the fourth request plays nothing and the fifth plays an ad.
            // That makes it every second request, with five panels for five dispatches.
            Step(61);
            Messenger.Dispatch(showAd);
            Assert.Equal(1, reloads);
            Messenger.Dispatch(showAd);
            Assert.Equal(2, reloads);
            Assert.Equal(5, panels);
        }

        [Fact]
        public void NoAdsWithoutACountryAndAFailedLookupStoresNorway()
        {
            // All three placements are ready, so only the missing country can keep ads from
            // playing.
            foreach (string group in new[] { "group1", "group2", "group3" }) Advertisement.SetReadyForTests(group, ShowResult.Finished);
            // The game's ads manager, whose lookup of the reserved host geo.example answers on a later frame.
            new AdsManager(new GameObject("Game").AddComponent<Geolocation>());
            CountAdMessages();
            // These three requests come before the lookup has answered. Each panel is shown, but
            // no ad plays.
            for (int i = 0; i < 3; i++) Messenger.Dispatch(showAd);

            StepUntil(() => PlayerPrefs.HasKey("SB_COUNTRY"));
            // The failed lookup stores "NO". Even with a country now stored, the next three
            // requests play no ad either.
            Assert.Equal("NO", PlayerPrefs.GetString("SB_COUNTRY"));
            for (int i = 0; i < 3; i++) Messenger.Dispatch(showAd);

            // All six requests were passed on, and not one ad ran.
            Assert.Equal(6, panels);
            Assert.Equal(0, reloads);
        }

        /// <summary>
        /// Splitting on the phrase gives one more piece than there are occurrences. For example, a
        /// log holding it twice splits into three pieces, giving 2.
        /// </summary>
        private int SignInRequests { get { return Log.Split("Activated game center").Length - 1; } }

        [Fact]
        public void LeaderboardsAskForSignInOnceRememberItAndSubmitNothingWhileDisconnected()
        {
            Make<GameOverPanel>(screen, p => p.type = UIPanelType.GAME_OVER);
            ModuleRefs modules = Boot();
            // Boot asks for sign-in once and records that it asked, but sign-in stays off.
            Assert.Equal(1, SignInRequests);
            Assert.True(modules.saveData.GetSettingBool("AskedGameCenterPermissionFirstTime"));
            Assert.False(modules.saveData.GetSettingBool("GameCenterIsActivated"));

            // A won game on a CUSTOM load records 1234 as the level's best. While disconnected,
            // the score stays unsubmitted and no new sign-in request appears.
            Messenger.Dispatch(new CLoadLevel("01_01_village", GenericStatus.CUSTOM, false));
            Messenger.Dispatch(new NGameOver { status = GenericStatus.WON, stars = 3, score = 1234, time = 40 });
            Assert.Equal(1234, modules.saveData.GetLevelScore("01_01_village").best.score);
            Assert.False(modules.saveData.GetLevelScore("01_01_village").best.isSubmitted);
            Assert.Equal(1, SignInRequests);

            // The next launch remembers that it asked; the highscore and achievement buttons ask again.
            ResetStatics();
            modules = Boot();
            Assert.Equal(1, SignInRequests);
            // The buttons are made after the second Boot, and one frame runs before they are
            // clicked.
            Button highscore = Make<HighscoreBtn>(null, b => b.gameObject.AddComponent<Button>()).GetComponent<Button>();
            Button achievements = Make<AchievementBtn>(null, b => b.gameObject.AddComponent<Button>()).GetComponent<Button>();
            Step(Frame);
            highscore.onClick.Invoke();
            achievements.onClick.Invoke();
            // The second launch adds no request, and each button click adds one: 1 + 2 = 3.
            // Sign-in still stays off and the score still unsubmitted.
            Assert.Equal(3, SignInRequests);
            Assert.False(modules.saveData.GetSettingBool("GameCenterIsActivated"));
            Assert.False(modules.saveData.GetLevelScore("01_01_village").best.isSubmitted);
        }

        [Fact]
        public void FacebookShareComesBackCancelled()
        {
            Button share = Make<FacebookBtn>(null, b => b.gameObject.AddComponent<Button>()).GetComponent<Button>();
            Boot();
            share.onClick.Invoke();
            // The share attempt ends in the logged error instead of a share.
            Assert.Contains("ShareLink Error: Facebook is not available", Log);
        }

        [Fact]
        public void GeolocationReadsTheCountryCodeFromItsService()
        {
            // Port 0 lets the system choose a free port. It is read back from LocalEndpoint to
            // build the URL.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server task accepts one connection, reads the request and sends one fixed JSON
            // reply.
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] buffer = new byte[4096];
                    // Reads until the blank line that ends the headers; the request itself is not
                    // checked.
                    string request = "";
                    while (!request.Contains("\r\n\r\n")) request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    string body = "{\"country_code\":\"SE\",\"country_name\":\"Sweden\"}";
                    // Content-Length uses body.Length, which equals the byte count because the
                    // body is ASCII. Connection: close ends the exchange after the body.
                    byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: "
                        + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(response, 0, response.Length);
                }
            });
            // The listener is stopped in finally, so a failed assertion does not leave the port
            // open.
            try
            {
                Geolocation geolocation = new GameObject("Geolocation").AddComponent<Geolocation>();
                string country = null;
                bool failed = false;
                // SetURL returns the component so the query can be chained. The first callback
                // runs on failure, the second with the parsed data.
                geolocation.SetURL("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ip.php")
                    .QueryGeoData(() => failed = true, data => country = data.countryCode);

                // Waiting for either outcome lets a failure end the wait early and show up as a
                // mismatch on the next line, not as a timeout.
                StepUntil(() => country != null || failed);
                Assert.Equal("SE", country);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
