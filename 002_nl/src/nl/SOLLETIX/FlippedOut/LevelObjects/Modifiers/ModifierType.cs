/*
 * Marks a modifier component as either a waypoint or a trigger; Assets sets it on every such
 * prefab.
 */
namespace nl.SOLLETIX.FlippedOut.LevelObjects.Modifiers
{
    public enum ModifierType
    {
        Waypoint,
        Trigger
    }
}
