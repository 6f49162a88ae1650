/*
 * Checks that bad command lines make Program.CreateUpdateForm throw ApplicationException with a
 * fixed message. Also checks how a TCP-CHANNEL: prefix in an alternative update location sets the
 * TCP channel.
 */
using System;
using System.IO;
using Albenor.Common.Update.Source;
using Xunit;

namespace Albenor.Common.Update.Tests
{
    public class CommandLineTests
    {
        private static readonly string App = Path.Combine(Path.GetTempPath(), "App.exe");

        [Theory]
        [InlineData("Ungültiger Mode-Parameter.", "-application", "APP", "-mode", "Foo")]
        [InlineData("Mode-Parameter fehlt.", "-application", "APP")]
        [InlineData("Application-Parameter fehlt.", "-mode", "Server")]
        [InlineData("Ungültige Befehlszeilenparameter.", "-application", "APP", "-mode", "Server", "Wert")]
        [InlineData("Ungültige Befehlszeilenparameter.", "-mode", "Server", "-mode", "Client")]
        public void WrongCommandLineFailsBeforeUpdateWindow(string message, params string[] args)
        {
            // Attribute arguments must be constants, and Path.GetTempPath is not, so "APP" is
            // replaced here by a path under the temp folder.
            args = Array.ConvertAll(args, arg => arg == "APP" ? App : arg);

            var exception = Assert.Throws<ApplicationException>(() => Program.CreateUpdateForm(args));

            Assert.Equal(message, exception.Message);
        }

        [Fact]
        public void TcpChannelPrefixInAlternativeLocationGivesTcpChannel2()
        {
            // Each Initialize replaces the parsed arguments, so the second half of the test does
            // not see the channel set here.
            CommandLine.Initialize(new[] { "-alternativeUpdateLocation1", "TCP-CHANNEL:tcp://server:9000/" });
            Assert.Equal("tcp://server:9000/", CommandLine.Instance.TcpChannel);

            // With nothing after the prefix, no tcpChannel2 value is stored, and TcpChannel then
            // throws instead of returning an empty string.
            CommandLine.Initialize(new[] { "-alternativeUpdateLocation2", "TCP-CHANNEL:" });
            Assert.Null(CommandLine.Instance.GetValue("tcpChannel2"));
            Assert.Equal("TcpChannel-Parameter fehlt.", Assert.Throws<ApplicationException>(() => CommandLine.Instance.TcpChannel).Message);
        }
    }
}
