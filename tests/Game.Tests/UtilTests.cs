/*
 * Tests small utility types: named enum values, colours packed in one unsigned integer, list
 * helpers, and the key-value persistence store, which a second store instance reads back from the
 * same folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Util;
using Xunit;

namespace Game.Tests {
   public class UtilTests {
      [Fact]
      public void CustomEnumParsesNamesAndGivesNullForAnUnknownOne() {
         Assert.Same(SoundLevel.MID, CustomEnum<SoundLevel>.Parse(SoundLevel.MID.ToString()));
         Assert.Same(SoundLevel.HIGH, CustomEnum<SoundLevel>.Typecast(3));
         Assert.Equal(4, (int)SoundLevel.SIZE);
         // An unknown name yields null instead of an exception.
         Assert.Null(CustomEnum<SoundLevel>.Parse("Deafening"));
      }

      [Fact]
      public void ColorUtilCreateColorReadsPackedArgb() {
         // Constants.TOWER_INNER_COLOR: 0x593F3FFF, blue at RANGE_INNER_ALPHA (0.35).
         Color c = ColorUtil.CreateColor(1497317375u);
         Assert.Equal(0x3F / 255f, c.r, 4);
         Assert.Equal(1f, c.b, 4);
         Assert.Equal(0.35f, c.a, 2);
         // ToARGB packs the channels back into exactly the number that was read.
         Assert.Equal(1497317375u, c.ToARGB());
      }

      [Fact]
      public void ListUtilCreatesFreshElementsAndClonesCloneables() {
         List<List<int>> lists = ListUtil.Create<List<int>>(2);
         lists[0].Add(1);
         // Each element is a separate list: adding to the first leaves the second empty.
         Assert.Empty(lists[1]);

         List<object> items = new List<object> { new int[] { 5 }, new object() };
         List<object> copy = items.Clone() as List<object>;
         Assert.NotSame(items[0], copy[0]);
         Assert.Equal(items[0], copy[0]);
         // The int array, being cloneable, is copied with equal contents; the plain object is
         // shared by reference.
         Assert.Same(items[1], copy[1]);
      }

      [Fact]
      public void PersistenceMgrKeepsValuesInItsFileAndEnciphersTheEncryptedOnes() {
         string old = Application.persistentDataPath;
         // A fresh random folder, so the store's file starts empty and is the only file there, as
         // the last check assumes.
         Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "persist-" + Path.GetRandomFileName());
         try {
            PersistenceMgr.Instance.setInt("Level", 7);
            PersistenceMgr.Instance.setBool("Seen", true);
            PersistenceMgr.Instance.setEncryptedString("Maps", "1┴1200│2┴900");
            PersistenceMgr.Instance.setEncryptedInt("Energy", 42);
            PersistenceMgr.Instance.setString("Gone", "x");
            PersistenceMgr.Instance.deleteValue("Gone");

            PersistenceMgr fresh = new PersistenceMgr();
            Assert.Equal(7, fresh.getInt("Level", 0));
            Assert.True(fresh.getBool("Seen", false));
            Assert.Equal("1┴1200│2┴900", fresh.getEncryptedString("Maps", ""));
            Assert.Equal(42, fresh.getEncryptedInt("Energy", 0));
            Assert.False(fresh.hasValue("Gone"));
            // The encrypted string's digits do not appear in the file's text.
            Assert.DoesNotContain("1200", File.ReadAllText(Directory.GetFiles(Application.persistentDataPath)[0]));
         } finally {
            // Restored even when an assertion fails, since the path is static and other tests read
            // it.
            Application.persistentDataPath = old;
         }
      }
   }
}
