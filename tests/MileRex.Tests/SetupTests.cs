/*
 * Tests the setup launcher. Command parses slash switches. MileRexRunner starts the program found
 * in the current folder and decides whether a command names a renew file. Setup.Program reads
 * program data from a plain zip or from an archive with a stub in front. Private members are
 * reached by reflection, so renaming IsRenewCommand or GetSetupProgramInfo breaks these tests only
 * at run time. Two tests change the process's current directory and restore it in finally, which
 * relies on the assembly attribute in TestSupport that turns off parallel test runs.
 */
using System.Reflection;
using MileRex.Model.Shared.InstallationData;
using Setup;
using static MileRex.Tests.TestSupport;

namespace MileRex.Tests
{
    public class SetupTests
    {
        /// <summary>
        /// Six arguments give five switches. A later /language replaces the value of /LANGUAGE
        /// regardless of case, and /A=x=y keeps only x. GetArgValue drops quotes and returns an
        /// empty string for an absent switch. GetArgString quotes each value and leaves out
        /// /STARTEDEVENT, although ArgCount still counts it. CheckIsOn accepts the value of the
        /// bare /X and 1, but not on.
        /// </summary>
        [Fact]
        public void Command_ParsesSwitches()
        {
            var command = new Command(new[] { "/startup_cont=\"C:\\dist\"", "/A=x=y", "/LANGUAGE=ru", "/STARTEDEVENT=ev", "/X", "/language=en" });

            Assert.Equal(5, command.ArgCount);
            Assert.Equal("C:\\dist", command.GetArgValue(Command.ArgumentNameStartupCont));
            Assert.Equal("x", command.GetArgValue("/A"));
            Assert.Equal("en", command.GetArgValue("/LANGUAGE"));
            Assert.Equal(string.Empty, command.GetArgValue("/MISSING"));
            Assert.Equal("/startup_cont=\"C:\\dist\" /A=\"x\" /LANGUAGE=\"en\" /X", command.GetArgString());
            Assert.True(command.CheckIsOn(command.GetArgValue("/X")));
            Assert.True(command.CheckIsOn("1"));
            Assert.False(command.CheckIsOn("on"));
        }

        /// <summary>
        /// The fake milerex.exe is a shell script, so this test needs a Unix host. The script
        /// writes its arguments to a temporary file and then renames it, so args.txt appears only
        /// when it is complete. The runner starts it without waiting, hence the poll of up to 100
        /// times 100 ms. /STARTEDEVENT is not passed on.
        /// </summary>
        [Fact]
        public void Runner_WithStartupStartsMileRexOfCurrentFolderWithSwitches()
        {
            string folder = NewFolder();
            string milerex = Path.Combine(folder, "milerex.exe");
            File.WriteAllText(milerex, "#!/bin/sh\necho \"$@\" > args.tmp\nmv args.tmp args.txt\n");
            File.SetUnixFileMode(milerex, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            try
            {
                new MileRexRunner(new Command(new[] { "/STARTUP=dist", "/CHECK", "/STARTEDEVENT=ev" }), new MsgBoxHelper(null)).Run();
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }

            string argsFile = Path.Combine(folder, "args.txt");
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
                Thread.Sleep(100);
            Assert.Equal("/STARTUP=dist /CHECK", File.ReadAllText(argsFile).Trim());
        }

        /// <summary>
        /// IsRenewCommand has one out parameter, which reflection returns in parameters[0]. A
        /// lowercase .up1 name next to /NCHECKPREREQ, /STARTUP_CONT and /DELSOURCE is a renew
        /// command. An uppercase extension, a .zip name or an added /CHECK is not, and the out
        /// value is then empty.
        /// </summary>
        [Theory]
        [InlineData(true, "PRG_2.up1", "/NCHECKPREREQ", "/STARTUP_CONT=C:\\dist", "/DELSOURCE")]
        [InlineData(false, "PRG_2.UP1")]
        [InlineData(false, "PRG_2.zip")]
        [InlineData(false, "PRG_2.up1", "/CHECK")]
        public void Runner_RenewIsOneUpFileBesideIgnoredSwitches(bool isRenew, params string[] args)
        {
            object[] parameters = { null };
            var runner = new MileRexRunner(new Command(args), new MsgBoxHelper(null));
            Assert.Equal(isRenew, (bool)typeof(MileRexRunner).GetMethod("IsRenewCommand", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(runner, parameters));
            Assert.Equal(isRenew ? args[0] : string.Empty, parameters[0]);
        }

        /// <summary>
        /// The same distribution is read once from a plain zip and once with bytes in front of the
        /// zip. Both give the setup.ini values, and MainFile stays the archive path. The current
        /// directory is an empty folder during the call, so the result rests on the archive alone.
        /// </summary>
        [Theory]
        [InlineData("dist.zip", new byte[0])]
        [InlineData("dist.exe", new byte[] { 0x4D, 0x5A, 0x90, 0 })]
        public void SetupProgramInfo_ReadFromArchive(string archiveName, byte[] stub)
        {
            string id = NewId();
            string archive = CreateArchive(archiveName, stub, CreateDistribution(id, "4.2"));

            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(NewFolder());
            try
            {
                var info = (SetupProgramInfo)typeof(Command).Assembly.GetType("Setup.Program")
                    .GetMethod("GetSetupProgramInfo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { archive });
                Assert.Equal((id, "Программа " + id, "Program " + id, "4.2", id + "*.up*", archive),
                    (info.ProgramId, info.ProgramNameRu, info.ProgramNameEng, info.ProgramVersion, info.RenewMask, info.MainFile));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }
    }
}
