/*
 * Tests the serialization and conversion helpers. BasicConfigurationManager round-trips settings
 * entities through bytes, and Serialize/DeSerialize and TryDeepCopy handle a [Serializable]
 * object. ChangeType converts strings and other values between types, and CopyPropertiesTo fills a
 * new object from matching properties. Empty byte input to either reader throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using taltaTro.Hurricane.Configuration;
using taltaTro.Hurricane.Entities;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.Serialization;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    /// <summary>
    /// Derives from Entity, whose EntityIdentifier must survive the settings round trip.
    /// </summary>
    public class Settings : Entity
    {
        public string Name { get; set; }
        /// <summary>
        /// XmlTimeSpan wraps the TimeSpan, which is read back through its TimeSpan property.
        /// </summary>
        public XmlTimeSpan Interval { get; set; }
    }

    [Serializable]
    public class Payload
    {
        public int Number { get; set; }
        public List<string> Items { get; set; }
    }

    public class Source
    {
        public string Name { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// The lower-case name still reaches Target.Label, so property names match regardless of
        /// case.
        /// </summary>
        public string label { get; set; }
        public int Fixed { get; set; }
    }

    public class Target
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public string Extra { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// Target.Fixed has no setter, and the copy still completes without an error, so a
        /// read-only target property is left alone.
        /// </summary>
        public int Fixed => 1;
    }

    public class SerializationTests
    {
        [Fact]
        public void SettingsRoundTrip()
        {
            var settings = new Settings { Name = "main", Interval = new XmlTimeSpan { TimeSpan = new TimeSpan(1, 2, 3) } };

            var copy = BasicConfigurationManager.GetSettings<Settings>(BasicConfigurationManager.SaveSettings(settings));

            Assert.Equal("main", copy.Name);
            Assert.Equal(new TimeSpan(1, 2, 3), copy.Interval.TimeSpan);
            Assert.Equal(settings.EntityIdentifier, copy.EntityIdentifier);
            Assert.Throws<ArgumentNullException>(() => BasicConfigurationManager.SaveSettings(null));
            Assert.Throws<ArgumentException>(() => BasicConfigurationManager.GetSettings<Settings>(new byte[0]));
        }

        [Fact]
        public void BinaryRoundTripAndDeepCopy()
        {
            var payload = new Payload { Number = 5, Items = new List<string> { "a", "b" } };

            var restored = (Payload)payload.Serialize().DeSerialize();
            var copy = (Payload)payload.TryDeepCopy();

            Assert.Equal(5, restored.Number);
            Assert.Equal(payload.Items, copy.Items);
            // The copy is deep: the list has equal content but is a different instance.
            Assert.NotSame(payload.Items, copy.Items);
            Assert.Throws<ArgumentException>(() => new byte[0].DeSerialize());
        }

        [Fact]
        public void ChangeTypeConvertsStrings()
        {
            var guid = Guid.NewGuid();

            Assert.Equal(5, "5".ChangeType<int>());
            Assert.Equal(guid, guid.ToString().ChangeType<Guid>());
            Assert.Equal(7, "7".ChangeType<int?>());
            Assert.Null("".ChangeType<int?>());
            // An empty string becomes null for int? but 0, the type's default, for int.
            Assert.Equal(0, "".ChangeType<int>());
            // Conversion also works from non-strings, for example the int 12 to "12", and an enum
            // member's name converts to that member.
            Assert.Equal("12", 12.ChangeType<string>());
            Assert.Equal(DayOfWeek.Friday, "Friday".ChangeType<DayOfWeek>());
        }

        [Fact]
        public void CopyPropertiesToCopiesMatchingProperties()
        {
            var target = new Source { Name = "n", Count = 3, label = "l", Fixed = 2 }.CopyPropertiesTo<Target>();

            Assert.Equal("n", target.Name);
            Assert.Equal("l", target.Label);
            Assert.Equal(3, target.Count);
            Assert.Null(target.Extra);
        }
    }
}
