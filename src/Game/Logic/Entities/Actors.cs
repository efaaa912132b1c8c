/*
 * Parameterless callback signatures for an entity's death and health events.
 */
namespace Game.Logic.Entities
{
    public delegate void OnEntityDied();
    public delegate void OnEntityHealth();
}
