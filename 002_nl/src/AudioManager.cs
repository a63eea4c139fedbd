/*
 * Plays sound effects by spawning pooled objects from the object pooler, with one public method
 * per effect, each using a fixed pool tag. These tags must match the pooler's entries exactly,
 * including their mixed case. Every object spawns at the world origin. Most methods fire and
 * forget, but PlayOneShotMoving and PlayOneShotWind hand the spawned object back so the caller can
 * control the sound afterwards. Other scripts reach it through the Instance property of its
 * singleton base, as ChangeMixerLevels does.
 */
using UnityEngine;
using nl.SOLLETIX.Utils.Behaviours;


public class AudioManager : SingletonBehaviour<AudioManager>
{
    public void PlayOneShotAllKeys()
    {
        ObjectPooler.instance.SpawnFromPool("Allkeys", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotBegin()
    {
        ObjectPooler.instance.SpawnFromPool("Begin", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotButton()
    {
        ObjectPooler.instance.SpawnFromPool("Button", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotCheckPoint()
    {
        ObjectPooler.instance.SpawnFromPool("Checkpoint", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotDeath()
    {
        ObjectPooler.instance.SpawnFromPool("Death", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotFlip()
    {
        ObjectPooler.instance.SpawnFromPool("Flip", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotFootstep()
    {
        GameObject footstep = ObjectPooler.instance.SpawnFromPool("Footstep", new Vector3(0, 0, 0), new Quaternion());

        // Pitch is drawn fresh on each spawn from 0.1 to 2, so footsteps vary. The reused pooled
        // object keeps this pitch until the next footstep sets it.
        footstep.GetComponent<AudioSource>().pitch = Random.Range(0.1f, 2f);
    }

    public void PlayOneShotJump()
    {
        ObjectPooler.instance.SpawnFromPool("Jump", new Vector3(0, 0, 0), new Quaternion());
    }

    public GameObject PlayOneShotMoving()
    {
        // The returned object lets the caller stop or adjust the moving sound; nothing here
        // returns it to the pool.
        return ObjectPooler.instance.SpawnFromPool("Moving", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotPickUp()
    {
        ObjectPooler.instance.SpawnFromPool("Pickup", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotRemove()
    {
        ObjectPooler.instance.SpawnFromPool("Remove", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotRotate()
    {
        ObjectPooler.instance.SpawnFromPool("Rotate", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotUndo()
    {
        ObjectPooler.instance.SpawnFromPool("Undo", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotWin()
    {
        ObjectPooler.instance.SpawnFromPool("Win", new Vector3(0, 0, 0), new Quaternion());
    }

    public GameObject PlayOneShotWind()
    {
        GameObject windSound =ObjectPooler.instance.SpawnFromPool("Wind", new Vector3(0, 0, 0), new Quaternion());

        // The sound starts silent; the caller holds the returned object and must raise its volume
        // for the wind to be heard.
        windSound.GetComponent<AudioSource>().volume = 0f;

        return windSound;
    }

    public void PlayOneShotPlaceObject()
    {
        ObjectPooler.instance.SpawnFromPool("Place", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotSelect()
    {
        ObjectPooler.instance.SpawnFromPool("Select", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotDeselect()
    {
        ObjectPooler.instance.SpawnFromPool("Deselect", new Vector3(0, 0, 0), new Quaternion());
    }

    public void PlayOneShotSoundCheck()
    {
        // ChangeMixerLevels spawns this when a volume slider is released, as a sample of the new
        // level.
        ObjectPooler.instance.SpawnFromPool("Soundcheck", new Vector3(0, 0, 0), new Quaternion());
    }
}
