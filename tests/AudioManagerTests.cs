/*
 * Drives the AudioManager in a started GameScene: tests spawn entities, play named sounds on them
 * or at positions, advance time with Host.RunFrames and read the resulting state through
 * GetAudioData. That state nests by sound name, then entity id in playingEntities, then play id in
 * playingSources, then a source index, with 0 for the local source and 1 for the network one. A
 * refused Play returns -1; otherwise it returns the play id, which counts from 0 for each entity.
 */
using AudioManager;
using UnityEngine;
using Xunit;
using Sounds = AudioManager.AudioManager;

public class AudioManagerTests
{
    /// <summary>
    /// One frame is 0.05 s, so 6 frames advance 0.3 s and 40 frames 2 s.
    /// </summary>
    private const float Frame = 0.05f;

    public AudioManagerTests()
    {
        // xUnit builds a new instance for each test, so GameScene.Start runs before every test.
        GameScene.Start();
    }

    private static EntityAlive Spawn(Vector3 position)
    {
        EntityAlive entity = new GameObject("Entity").AddComponent<EntityAlive>();
        entity.transform.position = position;
        GameManager.Instance.World.SpawnEntityInWorld(entity);
        return entity;
    }

    private static AudioEntityData Data(string sound, int entityId)
    {
        return Sounds.GetAudioData(sound).playingEntities[entityId];
    }

    private static AudioSource Source(string sound, int entityId, int playID, int index = 0)
    {
        return Data(sound, entityId).playingSources[playID].src[index];
    }

    [Fact]
    public void ASoundPlaysOnAnEntityAndAtAPosition()
    {
        EntityAlive entity = Spawn(new Vector3(3f, 4f, 5f));
        int id = Sounds.Play(entity, "vehicle_horn", 0, false, -1, -1, 0f);
        Assert.Equal(0, id);
        AudioSource source = Source("vehicle_horn", entity.entityId, id);
        Assert.Equal("horn", source.clip.name);
        Assert.True(source.isPlaying);
        // The source is a child of the entity's transform, so moving the entity moves the sound
        // with it.
        Assert.Same(entity.transform, source.transform.parent);
        Assert.Equal(new Vector3(3f, 4f, 5f), source.transform.position);
        entity.transform.position = new Vector3(10f, 0f, 0f);
        Assert.Equal(new Vector3(10f, 0f, 0f), source.transform.position);

        Vector3 at = new Vector3(1f, 2f, 3f);
        int atId = Sounds.Play(at, "player_step", 1, false, -1, -1, 0f);
        // A play at a position is filed under the hash of the position's text, here "(1.0, 2.0,
        // 3.0)", in place of an entity id.
        AudioSource atSource = Source("player_step", at.ToString().GetHashCode(), atId);
        // With 1 as its third argument the player_step play takes the step2 clip.
        Assert.Equal("step2", atSource.clip.name);
        Assert.Equal(at, atSource.transform.position);
        Assert.Null(atSource.transform.parent);

        Assert.Equal(-1, Sounds.Play(entity, "no_such_sound", 0, false, -1, -1, 0f));
    }

    [Fact]
    public void PlaysAreRefusedByTheRepeatRateTheVoiceCapAndTheEntityCap()
    {
        EntityAlive first = Spawn(Vector3.zero), second = Spawn(Vector3.right), third = Spawn(Vector3.up);
        // At 0 s the horn plays as id 0; the same play right away is refused by the repeat rate.
        Assert.Equal(0, Sounds.Play(first, "vehicle_horn", 0, false, -1, -1, 0f));
        Assert.Equal(-1, Sounds.Play(first, "vehicle_horn", 0, false, -1, -1, 0f));
        Host.RunFrames(6, Frame);
        // After 0.3 s the repeat rate allows id 1; at 0.6 s a third horn on the same entity is
        // refused by the voice cap.
        Assert.Equal(1, Sounds.Play(first, "vehicle_horn", 0, false, -1, -1, 0f));
        Host.RunFrames(6, Frame);
        Assert.Equal(-1, Sounds.Play(first, "vehicle_horn", 0, false, -1, -1, 0f));

        // Ids count per entity, so the second entity starts at 0; the third is refused by the
        // entity cap and gets no entry at all.
        Assert.Equal(0, Sounds.Play(second, "vehicle_horn", 0, false, -1, -1, 0f));
        Assert.Equal(-1, Sounds.Play(third, "vehicle_horn", 0, false, -1, -1, 0f));
        Assert.False(Sounds.GetAudioData("vehicle_horn").playingEntities.ContainsKey(third.entityId));
    }

    [Fact]
    public void AQueuedPlayStartsHalfwayThroughTheEarlierClipAndADelayedOneAfterItsDelay()
    {
        EntityAlive entity = Spawn(Vector3.zero);
        int first = Sounds.Play(entity, "vehicle_horn", 0, false, -1, -1, 0f);
        Host.RunFrames(6, Frame);
        // The fifth argument names the play to queue behind; the queued source starts halfway
        // through that earlier clip.
        int queued = Sounds.Play(entity, "vehicle_horn", 0, false, first, -1, 0f);
        AudioSource source = Source("vehicle_horn", entity.entityId, queued);
        // Measured from the first play, the queued source still plays at 1.5 s and has stopped by
        // 1.9 s.
        Host.RunFrames(24, Frame);
        Assert.True(source.isPlaying);
        Host.RunFrames(8, Frame);
        Assert.False(source.isPlaying);

        // The last argument delays the start by 1 s; 30 frames later, at 1.5 s, the source plays.
        int delayed = Sounds.Play(entity, "vehicle_horn", 0, false, -1, -1, 1f);
        source = Source("vehicle_horn", entity.entityId, delayed);
        Host.RunFrames(30, Frame);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void ACrouchingEntityPlaysAtTheCrouchVolume()
    {
        EntityAlive entity = Spawn(Vector3.zero);
        entity.IsCrouching = true;
        int id = Sounds.Play(entity, "player_step", 0, false, -1, -1, 0f);
        // Crouching halves the volume to 0.5.
        Assert.Equal(0.5f, Source("player_step", entity.entityId, id).volume);
        entity.IsCrouching = false;
        // Half a second later the repeat rate lets the step play again, now at full volume.
        Host.RunFrames(10, Frame);
        id = Sounds.Play(entity, "player_step", 0, false, -1, -1, 0f);
        Assert.Equal(1f, Source("player_step", entity.entityId, id).volume);
    }

    [Fact]
    public void StopStopAllIsPlayingAndRemoveWithKnownAndUnknownIds()
    {
        EntityAlive entity = Spawn(Vector3.zero);
        int id = Sounds.Play(entity, "vehicle_engine", 0, false, -1, -1, 0f);
        AudioEntityData data = Data("vehicle_engine", entity.entityId);
        AudioSource source = Source("vehicle_engine", entity.entityId, id);
        // vehicle_engine loops, so it still plays after 2 s.
        Assert.True(source.loop);
        Host.RunFrames(40, Frame);
        Assert.Equal(1, data.IsPlaying(id));
        // IsPlaying gives 1 while playing, 0 when stopped and -1 for an unknown play id.
        Assert.Equal(-1, data.IsPlaying(id + 7));

        // An entity with zero health reads as not playing without any Stop.
        entity.Health = 0;
        Assert.Equal(0, data.IsPlaying(id));
        entity.Health = 100;
        // Stop needs both the right play id and the right entity id; a mismatch in either leaves
        // the sound playing.
        Sounds.Stop("vehicle_engine", id + 7, entity.entityId, false);
        Sounds.Stop("vehicle_engine", id, entity.entityId + 50, false);
        Assert.Equal(1, data.IsPlaying(id));
        Sounds.Stop("vehicle_engine", id, entity.entityId, false);
        Assert.Equal(0, data.IsPlaying(id));
        // Stop keeps the entry until Remove; removing an unknown id does nothing, and removing the
        // last play destroys the source, which then compares equal to null, and drops the entity's
        // entry.
        Assert.True(data.playingSources.ContainsKey(id));
        data.Remove(id + 7);
        data.Remove(id);
        Assert.Equal(-1, data.IsPlaying(id));
        Assert.True(source == null);
        Assert.False(Sounds.GetAudioData("vehicle_engine").playingEntities.ContainsKey(entity.entityId));

        Host.RunFrames(10, Frame);
        id = Sounds.Play(entity, "vehicle_engine", 0, false, -1, -1, 0f);
        source = Source("vehicle_engine", entity.entityId, id);
        // StopAll for an entity without plays does nothing; for the right entity it destroys the
        // source and removes the entry.
        Sounds.GetAudioData("vehicle_engine").StopAll(entity.entityId + 50);
        Sounds.GetAudioData("vehicle_engine").StopAll(entity.entityId);
        Assert.True(source == null);
        Assert.False(Sounds.GetAudioData("vehicle_engine").playingEntities.ContainsKey(entity.entityId));
    }

    [Fact]
    public void AnEndedSoundIsCleanedUpAndTheEntityPlaysAgain()
    {
        EntityAlive entity = Spawn(Vector3.zero);
        int id = Sounds.Play(entity, "player_step", 0, false, -1, -1, 0f);
        AudioSource source = Source("player_step", entity.entityId, id);
        // Seven frames, 0.35 s, are enough for the step clip to end and be cleaned up; play ids
        // then start again at 0.
        Host.RunFrames(7, Frame);
        Assert.True(source == null);
        Assert.False(Sounds.GetAudioData("player_step").playingEntities.ContainsKey(entity.entityId));
        Assert.Equal(0, Sounds.Play(entity, "player_step", 0, false, -1, -1, 0f));
    }

    [Fact]
    public void ANetworkPlayUsesTheSecondSource()
    {
        EntityAlive entity = Spawn(Vector3.zero);
        // With network set, the sixth argument supplies the play id, 12, and only source 1 plays.
        int id = Sounds.Play(entity, "vehicle_horn", 0, true, -1, 12, 0f);
        Assert.Equal(12, id);
        AudioSource local = Source("vehicle_horn", entity.entityId, id, 0);
        AudioSource network = Source("vehicle_horn", entity.entityId, id, 1);
        Assert.Same(entity.transform, network.transform.parent);
        Assert.True(network.isPlaying);
        Assert.False(local.isPlaying);
        Assert.Equal("horn", network.clip.name);

        Host.RunFrames(6, Frame);
        // Replaying play 12 after 0.3 s adds no sources: the entity keeps its two children and
        // source 1 goes on playing.
        Sounds.Play(entity, "vehicle_horn", 0, true, -1, 12, 0f);
        Assert.Equal(2, entity.transform.childCount);
        Assert.True(network.isPlaying);
    }

    [Fact]
    public void TheLocalPlayersViewPlaysAndStopsSounds()
    {
        AudioManagerClientView view = GameManager.Instance.AudioView;
        EntityPlayerLocal player = GameManager.Instance.World.GetLocalPlayer();
        Assert.Same(player, view.ViewEntity);
        // The view follows the local player, and its plays use source index 1.
        int id = view.PlaySound(player, "vehicle_horn");
        AudioSource source = Source("vehicle_horn", player.entityId, id, 1);
        Assert.True(source.isPlaying);
        // StopSound stops the source at once; it is destroyed on the next frame.
        view.StopSound("vehicle_horn", id, player.entityId);
        Assert.False(source.isPlaying);
        Host.RunFrame(Frame);
        Assert.True(source == null);

        Vector3 at = new Vector3(7f, 0f, 7f);
        int atId = view.PlaySound(at, "player_step");
        Assert.True(Source("player_step", at.ToString().GetHashCode(), atId).isPlaying);
        view.Dispose();
    }
}
