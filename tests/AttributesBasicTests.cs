/*
 * Tests item attribute info texts and AudioClipManager's lookup of clips by name, using real WAV
 * files that LayClip writes under Resources.Root. xUnit builds a fresh instance for each test and
 * calls Dispose after it, which deletes the files that instance laid, so no clip outlives its
 * test. Names given to the manager are bare, while loaded clips carry their full resource path
 * built from Sounds and the folder parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AudioManager;
using AudioManager.Details;
using UnityEngine;
using Xunit;

public class AttributesBasicTests : IDisposable
{
    /// <summary>
    /// Resource path prefixes from A.CX.I; the tests join them with clip names to form folder
    /// paths.
    /// </summary>
    private static readonly string Sounds = A.CX.I(20744);
    private static readonly string FirstFolder = A.CX.I(20762) + A.CX.I(5810);
    /// <summary>
    /// Every file LayClip wrote, for Dispose to delete.
    /// </summary>
    private readonly List<string> laid = new List<string>();

    /// <summary>Lays down a silent 16-bit mono WAV of that many samples under that resource path.</summary>
    public void LayClip(string path, int samples = 4410)
    {
        string file = Path.Combine(Resources.Root, path + ".wav");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (BinaryWriter w = new BinaryWriter(File.Create(file)))
        {
            // The 44-byte header: the RIFF size is 36 plus the data bytes, then a 16-byte PCM fmt
            // chunk with one channel, 44100 Hz, 88200 bytes a second and 2-byte blocks of 16 bits;
            // 4410 samples give 8820 zero data bytes, a tenth of a second.
            w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(44100); w.Write(88200); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(samples * 2); w.Write(new byte[samples * 2]);
        }
        laid.Add(file);
    }

    public void Dispose()
    {
        // File.Delete does not throw for a file already gone, so a test may call Dispose early and
        // xUnit can still call it again at the end.
        laid.ForEach(File.Delete);
    }

    [Fact]
    public void InfoTextsOfScaledUnscaledIntCastAndPlainAttributes()
    {
        ItemValue bicycle = new ItemValue(1), battery = new ItemValue(2);
        AttributeVehicleSteering steering = new AttributeVehicleSteering();
        // The expected texts use format strings from A.CX.I; the steering value 0.85 is shown
        // multiplied by 100.
        Assert.Equal(string.Format(A.CX.I(20179), "Steering", (0.85f * 100f).ToString(A.CX.I(19935))), steering.GetInfoString(bicycle));
        Assert.Equal(string.Format(A.CX.I(20200), "Steering", (0.85f * 100f).ToString(A.CX.I(19935))), steering.GetColoredInfoString(bicycle));
        AttributeBatteryDischargeTimeInMinutes discharge = new AttributeBatteryDischargeTimeInMinutes();
        Assert.Equal(string.Format(A.CX.I(19916), "Discharge Time", 90f.ToString(A.CX.I(19935))), discharge.GetInfoString(battery));
        AttributeVehiclePlayerStaminaDrainRate stamina = new AttributeVehiclePlayerStaminaDrainRate();
        // The stamina drain rate appears as the integer 3.
        Assert.Equal(string.Format(A.CX.I(20344), "Stamina Drain Rate", 3, A.CX.I(20407)), stamina.GetColoredInfoString(bicycle));

        // Max Speed shows its plain value; the colored form wraps it in [FFFFFF] and [-].
        Assert.Equal("Max Speed: 9.5", new AttributeVehicleMaxSpeed().GetInfoString(bicycle));
        Assert.Equal("Max Speed: [FFFFFF]9.5[-]", new AttributeVehicleMaxSpeed().GetColoredInfoString(bicycle));
        // A battery attribute read from the bicycle item shows 0.
        Assert.Equal("Max Load: 0", new AttributeBatteryMaxLoadInVolts().GetInfoString(bicycle));
    }

    [Fact]
    public void AClipIdIsFoundOnceAndKeptWithoutASecondLoad()
    {
        AudioClipManager clips = new AudioClipManager();
        // Null, empty and unknown names all give id 0, which no clip uses; the first clip found
        // gets 1.
        Assert.Equal(0, clips.GetAudioClipId(null));
        Assert.Equal(0, clips.GetAudioClipId(""));
        Assert.Equal(0, clips.GetAudioClipId("test_unknown"));

        LayClip(Sounds + "test_bell", 8820);
        int id = clips.GetAudioClipId("test_bell");
        Assert.Equal(1, id);
        // Deleting the file before the second lookup shows that the id and the clip behind it are
        // kept from the first load rather than read again.
        Dispose();
        Assert.Equal(id, clips.GetAudioClipId("test_bell"));
        AudioClip clip = clips.GetAudioClipFromId(id);
        // The clip keeps its full resource path as its name, and the 8820 samples and 44100 Hz
        // that LayClip wrote.
        Assert.Equal(Sounds + "test_bell", clip.name);
        Assert.Equal(8820, clip.samples);
        Assert.Equal(44100, clip.frequency);
        Assert.Null(clips.GetAudioClipFromId(id + 1));
        Assert.Equal(0, clips.GetAudioClipId("test_unknown"));
    }

    [Fact]
    public void NumberedVariantsUpToTheFirstGapAndTheBareNameBeforeTheFolders()
    {
        // test_step3 is never laid, so test_step4 lies past the first gap and is left out of the
        // bundle.
        LayClip(Sounds + FirstFolder + "test_step1");
        LayClip(Sounds + FirstFolder + "test_step2");
        LayClip(Sounds + FirstFolder + "test_step4");
        LayClip(Sounds + A.CX.I(20832) + A.CX.I(5810) + "test_door");
        // test_door exists both bare and inside a folder; the bare 100-sample file is the clip
        // returned.
        LayClip(Sounds + "test_door", 100);
        AudioClipManager clips = new AudioClipManager();

        SoundBundle steps = clips.InternalGetSoundBundleFromId(clips.GetAudioClipId("test_step"));
        string step = Sounds + FirstFolder + "test_step";
        Assert.Equal(new[] { step + 1, step + 2 }, Array.ConvertAll(steps.clips, c => c.name));
        HashSet<string> picked = new HashSet<string>();
        // With two variants, 64 random draws miss one of them with a chance of 2 in 2^64, so both
        // are expected.
        for (int i = 0; i < 64; i++)
            picked.Add(clips.GetAudioClip("test_step").name);
        Assert.Equal(new HashSet<string> { step + 1, step + 2 }, picked);

        Assert.Equal(100, clips.GetAudioClip("test_door").samples);
    }

    [Fact]
    public void NonResidentModeOnlyChecksThatTheClipExists()
    {
        // The file name carries an extra A.CX.I(20759) part after test_rain, yet the lookup by
        // test_rain still finds it.
        LayClip(Sounds + FirstFolder + "test_rain" + A.CX.I(20759));
        // Passing false selects the non-resident mode: an id is handed out but no clips are kept.
        AudioClipManager clips = new AudioClipManager(false);
        int id = clips.GetAudioClipId("test_rain");
        Assert.NotEqual(0, id);
        Assert.Null(clips.InternalGetSoundBundleFromId(id).clips);
        Assert.Null(clips.GetAudioClip("test_rain"));
        Assert.Equal(0, clips.GetAudioClipId("test_hail"));
    }

    [Fact]
    public void ABundleTakesTheMixOfItsPathsLevelAndLinksToTheLevelAbove()
    {
        LayClip(Sounds + "vehicle_horn_test");
        LayClip(Sounds + "test_wind");
        AudioClipManager clips = new AudioClipManager();

        // The horn's bundle gets mix volume 0.7 and the Vehicles master, while test_wind gets
        // volume 1 and the Master level.
        SoundBundle horn = clips.InternalGetSoundBundleFromId(clips.GetAudioClipId("vehicle_horn_test"));
        Assert.Equal(0.7f, horn.Mix.volume);
        Assert.Equal("Vehicles", horn.Master.name);
        SoundBundle wind = clips.InternalGetSoundBundleFromId(clips.GetAudioClipId("test_wind"));
        Assert.Equal(1f, wind.Mix.volume);
        Assert.Equal("Master", wind.Master.name);
    }
}
