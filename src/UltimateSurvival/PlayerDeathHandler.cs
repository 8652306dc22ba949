namespace UltimateSurvival
{
    /// <summary>
    /// Brings the dead player back when the end-game view's respawn is chosen: health returns to the vitals' maximum,
    /// then the entity's Respawn is sent, so its listeners (checkpoints, animator) may move the player or set another health.
    /// </summary>
    public class PlayerDeathHandler : EntityBehaviour
    {
        public void Respawn()
        {
            GenericVitals vitals = GetComponent<GenericVitals>();
            if (vitals != null)
                Entity.Health.Set(vitals.m_MaxHealth);
            Entity.Respawn.Send();
        }
    }
}
