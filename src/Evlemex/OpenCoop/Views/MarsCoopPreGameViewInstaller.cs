/*
 * Extends the base installer's bindings with memory pools for the two lobby player kinds. It also
 * binds the pre-game view and listener contracts, both chosen by viewMode.
 */
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OpenCoop.Enums;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OpenCoop.Views
{
    public class MarsCoopPreGameViewInstaller : BaseMonoBehaviourInstaller
    {
        [SerializeField] private MarsCoopPreGameView preGameView;
        [SerializeField] private Transform playersTransform;
        [SerializeField] private PreGameMirrorLobbyPlayer preGamePlayer;
        [SerializeField] private PreGameLobbyPlayer preGameLobbyPlayer;

        [Header("Views")]
        [SerializeField] protected Mode viewMode;

        protected override void InstallSystem()
        {
            // Base bindings run first, and the pools and contracts are then added to its
            // subContainer.
            base.InstallSystem();

            // Each pool starts with one instance built from the prefab and parented under
            // playersTransform.
            subContainer.BindMemoryPool<PreGameMirrorLobbyPlayer, PreGameMirrorLobbyPlayerPool<PreGameMirrorLobbyPlayer>>().WithInitialSize(1)
                .FromComponentInNewPrefab(preGamePlayer).UnderTransform(playersTransform);

            subContainer.BindMemoryPool<PreGameLobbyPlayer, PreGameLobbyPlayerPool<PreGameLobbyPlayer>>().WithInitialSize(1)
               .FromComponentInNewPrefab(preGameLobbyPlayer).UnderTransform(playersTransform);

            BindContractAndSubstitutionWithModeFromInstance<MarsCoopIPreGameView, MarsCoopPreGameView>(viewMode, preGameView);
            // The view contract is bound to the serialized instance, while the listener contract
            // is bound to MarsCoopPreGameController, both under viewMode.
            BindContractAndSubstitutionWithModeFromResolve<MarsCoopIPreGameListener, MarsCoopPreGameController>(viewMode);
        }
    }
}
