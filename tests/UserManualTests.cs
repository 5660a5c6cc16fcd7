/*
 * Checks that the user manual sits beside the assembly holding GalririoApplicationContext and
 * begins with "ITSF", the signature of compiled HTML Help files.
 */
using System.IO;
using System.Text;
using evnevia.SQLite;
using Xunit;

namespace GalririoProjectManager.Tests
{
    public class UserManualTests
    {
        [Fact]
        public void UserManualIsACompiledHelpFileBesideTheProgram()
        {
            // OpenUserManualCommand opens this file from the program assembly's folder.
            var folder = Path.GetDirectoryName(typeof(GalririoApplicationContext).Assembly.Location);
            var bytes = File.ReadAllBytes(Path.Combine(folder, "GALRIRIO and MotorIO Manual.chm"));
            Assert.Equal("ITSF", Encoding.ASCII.GetString(bytes, 0, 4));
        }
    }
}
