/*
 * Checks iProperties against Settings.xml in the program folder: a missing file is created with
 * the defaults (true, true, 3), written values read back with their types, and a value that does
 * not parse throws until createNewFile restores the defaults.
 */
using System;
using System.IO;
using IEProxySwitch.settings;
using Xunit;

namespace IEProxySwitch.Tests
{
    public class settingsTests
    {
        private readonly String settingsFile = AppDomain.CurrentDomain.BaseDirectory + iProperties.xmlfilename;

        private static void assertDefaults()
        {
            Assert.True((bool)iProperties.getProprty(property.showTaskBarNotifications));
            Assert.True((bool)iProperties.getProprty(property.CheckUpdatesOnStartup));
            Assert.Equal(3, (int)iProperties.getProprty(property.notificationTimeoutSec));
        }

        [Fact]
        public void newFileGivesDefaultsAndKeepsWrittenValue()
        {
            File.Delete(settingsFile);
            // getXMLfromFile creates the missing file with every default.
            iProperties.getXMLfromFile();
            assertDefaults();

            iProperties.setProprty(property.CheckUpdatesOnStartup, false);
            // Stored as the text "7" and parsed back to int because the property's type is "int".
            iProperties.setProprty(property.notificationTimeoutSec, 7);

            Assert.False((bool)iProperties.getProprty(property.CheckUpdatesOnStartup));
            Assert.Equal(7, (int)iProperties.getProprty(property.notificationTimeoutSec));
        }

        [Fact]
        public void valueThatDoesNotParseThrowsAndNewFileBringsDefaultsBack()
        {
            iProperties.createNewFile();
            // Swaps the default 3 for text, so int.Parse inside getProprty throws FormatException,
            // which reaches the caller.
            File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace(">3<", ">three<"));

            Assert.Throws<FormatException>(() => iProperties.getProprty(property.notificationTimeoutSec));

            iProperties.createNewFile();
            assertDefaults();
        }
    }
}
