namespace UltimateSurvival
{
    /// <summary>
    /// Shows the end screen when the player dies, with the cause the fatal damage tells (a DeadType key named as the
    /// damage type, e.g. Suffocation, Radiation, Fire); damage that names no such cause shows "Environment".
    /// Brings the dead player back when the end-game view's respawn is chosen: health returns to the vitals' maximum,
    /// then the entity's Respawn is sent, so its listeners (checkpoints, animator) may move the player or set another health.
    /// </summary>
    public class PlayerDeathHandler : EntityBehaviour
    {
        private void Awake()
        {
            Entity.Death.AddListener(On_Death);
        }

        private void On_Death()
        {
            string cause = Entity.damageType.ToString();
            MonoSingleton<EndGameView>.Instance.ShowView(System.Enum.IsDefined(typeof(KeyTranslation), "DeadType" + cause) ? cause : "Environment");
        }

        public void Respawn()
        {
            GenericVitals vitals = GetComponent<GenericVitals>();
            if (vitals != null)
                Entity.Health.Set(vitals.m_MaxHealth);
            Entity.Respawn.Send();
        }
    }
}
