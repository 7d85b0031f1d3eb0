/*
 * Checks that EventDescriptor.Parse turns trigger text into a type mask and a matcher that also
 * checks event arguments, that a clone matches the same events, and that an unknown event name
 * throws.
 */
using System;
using Xunit;

namespace Game.Tests {
   public class LevelTests {
      [Fact]
      public void EventDescriptorParsesTriggerText() {
         EventDescriptor desc = EventDescriptor.Parse("WaveEnd:1|StartSpawning");
         // Each name separated by | adds its event's flag to the mask.
         Assert.Equal(GameEventType.WAVE_END.flag_ | GameEventType.START_SPAWNING.flag_, desc.getTypes());
         Assert.True(desc.matches(new EventWaveEnd(1)));
         Assert.False(desc.matches(new EventWaveEnd(0)));
         Assert.True(desc.matches(new EventStartSpawning()));
         Assert.False(desc.matches(new EventWaveStart(1)));
         // A clone listens for the same events.
         Assert.True((desc.Clone() as EventDescriptor).matches(new EventWaveEnd(1)));

         Assert.Throws<Exception>(() => EventDescriptor.Parse("WaveEnds:1"));
         Assert.Equal(0u, EventDescriptorNever.DEFAULT.getTypes());
      }
   }
}
