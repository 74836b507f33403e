/*
 * Checks that an error dialog takes its header and text from a localization file and fills the
 * error code into the text. The file is written to a temporary data folder before Application is
 * pointed there. The test also checks that the error is logged to analytics with its message as
 * info, reading the results from the dialog's model and Amplitude's logged events.
 */
using System.IO;
using System.Linq;
using EVLAVIK;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The first commit's code on the library and SDK stand-ins (I2, Amplitude, DOTween).</summary>
    public class LibraryTests
    {
        public LibraryTests() => EngineLoop.Reset();

        [Fact]
        public void ConnectionClosedErrorShowsTranslatedTextAndReachesAnalytics()
        {
            string data = Directory.CreateTempSubdirectory().FullName;
            // The content's {[ERROR_CODE]} placeholder takes ShowDialog's first argument, 5, which
            // gives "Code 5".
            File.WriteAllText(System.IO.Path.Combine(data, "I2Languages.json"),
                "{\"English\":{\"ErrorBox/connection_closed_header\":\"Connection lost\",\"ErrorBox/connection_closed\":\"Code {[ERROR_CODE]}\"}}");
            Application.Configure(data, System.IO.Path.Combine(data, "persistent"));

            ErrorDialogBoxModel.ShowDialog(5, "socket closed", ErrorDialogBoxModel.Buttons.Close);

            var model = ModelManager.Instance.GetModel<ErrorDialogBoxModel>();
            Assert.Equal("Connection lost", model.title);
            Assert.Equal("Code 5", model.content);
            var logged = Amplitude.Instance.LoggedEvents.Last();
            // The analytics key is the error's text key with an "[error]" prefix, and the message
            // passed to ShowDialog is logged under "info".
            Assert.Equal("[error] connection_closed", logged.Key);
            Assert.Equal("socket closed", logged.Value["info"]);
        }
    }
}
