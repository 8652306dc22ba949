/*
 * Lets only one player at a time submit material and progress changes to a shared step-by-step
 * build. The server keeps a queue of player net IDs. AddBuilder puts the caller in the queue, and
 * the head of the queue is mirrored to clients through the synced CurrentBuilder, which
 * CanAddMaterials checks locally. When the head sends UpdateBuildProgress, the server stores the
 * state, removes the head and broadcasts the new state to the other clients. A submit from anyone
 * else, or to an empty queue, sends that sender the last accepted state to roll back to.
 * LocalInitialize must run on each client before any RPC arrives, because every RPC handler calls
 * into the linked BuildStepByStep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System.Linq;
namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public class BuildStepByStepSynchronization : CustomSynchronization
    {
        Queue<uint> builderQueue;
        /// <summary>
        /// Seconds the queue head has to submit before Update skips it; the timer is also reset
        /// after each accepted submit.
        /// </summary>
        const float queueTimeout = 0.8f;
        float queueTimer = 0;
        BuildStepByStep buildStepByStep;
        [SyncVar]
        public uint? CurrentBuilder = null;
        /// <summary>
        /// Last accepted build state: authoritative on the server, and overwritten on clients by
        /// broadcasts and rollbacks.
        /// </summary>
        public int[] AddedMaterials;
        public int Progress;
        public int ProgressStep;
        private void Start()
        {
            if(isServer)
            {
                // Only the server creates the queue, so it stays null on clients; Update returns
                // before touching it there.
                builderQueue = new Queue<uint>();
            }
        }
        public void LocalInitialize(BuildStepByStep buildStepByStep)
        {
            this.buildStepByStep = buildStepByStep;
            this.buildStepByStep.COOP_Initialize(this);
        }
        public void UpdateBuildProgress(int[] materials, int progress, int progressStep, bool isGrinding)
        {
            // The netId passed here is only nominal: the server replaces it with the identity of
            // the sending connection.
            CmdUpdateBuildProgress(NetworkClient.localPlayer.netId, materials, progress, progressStep, isGrinding);
        }
        public void AddBuilder()
        {
            CmdAddBuilder(NetworkClient.localPlayer.netId);
        }
        public bool CanAddMaterials()
        {
            return CurrentBuilder == NetworkClient.localPlayer.netId;
        }
        void Update()
        {
            if (!isServer)
                return;
            if (builderQueue.Count == 0)
                return;
            // Timeout example: with 0.8 s and a head that never submits, after roughly 0.8 s of
            // frames the head is dropped, the next queued player becomes CurrentBuilder and the
            // timer restarts.
            if (queueTimer <= 0)
            {
                builderQueue.Dequeue();
                CurrentBuilder = builderQueue.Any() ? builderQueue.Peek() : null;
                queueTimer = queueTimeout;
                return;
            }
            queueTimer -= Time.deltaTime;
        }
        [Command(requiresAuthority = false)]
        void CmdUpdateBuildProgress(uint playerId, int[] materials, int progress, int progressStep, bool isGrinding, NetworkConnectionToClient sender = null)
        {
            if (sender == null || sender.identity == null)
            {
                return;
            }
            // The builder is taken from the connection, not from the argument, so a client can
            // only submit as itself.
            playerId = sender.identity.netId;
            // On the first submit the stored array is sized from the incoming materials, so a
            // rollback always has an array of the same length to send.
            if (AddedMaterials == null || AddedMaterials.Length == 0)
            {
                AddedMaterials = new int[materials.Length];
            }
            if (!builderQueue.Any())
            {
                RpcSendMessage($"{playerId} builders queue empty! Rolling back.");
                if (isGrinding)
                {
                    RpcRollbackGrinding(sender, AddedMaterials, Progress, ProgressStep);
                }
                else
                {
                    RpcRollbackProgress(sender, AddedMaterials, Progress, ProgressStep);
                }
                return;
            }
            // Only the head of the queue may commit; everyone else is sent the last accepted
            // state.
            if (builderQueue.Peek() != playerId)
            {
                RpcSendMessage($"{playerId} sent build progress out of order! Rolling back.");
                if (isGrinding)
                {
                    RpcRollbackGrinding(sender, AddedMaterials, Progress, ProgressStep);
                }
                else
                {
                    RpcRollbackProgress(sender, AddedMaterials, Progress, ProgressStep);
                }
                return;
            }
            AddedMaterials = materials;
            Progress = progress;
            ProgressStep = progressStep;
            builderQueue.Dequeue();
            // Restart the timer so the next head gets the full timeout.
            queueTimer = queueTimeout;
            // The submitter already shows this state locally, so RpcBuildProgressUpdated skips the
            // player whose id matches.
            RpcBuildProgressUpdated(playerId, materials, progress, progressStep);
            CurrentBuilder = builderQueue.Any() ? builderQueue.Peek() : null;
        }
        [Command(requiresAuthority = false)]
        void CmdAddBuilder(uint builderId, NetworkConnectionToClient sender = null)
        {
            if (sender != null)
            {
                if (sender.identity == null)
                {
                    return;
                }
                builderId = sender.identity.netId;
            }
            // A player who is already waiting keeps their place; duplicate requests are ignored.
            if (builderQueue.Contains(builderId))
            {
                return;
            }
            // A fresh queue gives its first builder the full timeout.
            if(builderQueue.Count == 0)
            {
                queueTimer = queueTimeout;
            }
            builderQueue.Enqueue(builderId);
            // CurrentBuilder is set here only when nobody holds the turn; otherwise it advances
            // when the head submits or times out.
            if (CurrentBuilder == null)
            {
                CurrentBuilder = builderId;
                return;
            }
        }
        [ClientRpc]
        void RpcSendMessage(string msg)
        {
            MarsCoopLog.Log(this, msg, MarsCoopLog.LogColor.Cyan);
        }
        [ClientRpc]
        void RpcBuildProgressUpdated(uint whoUpdated, int[] addedMaterials, int progress, int progressStep)
        {
            if (NetworkClient.localPlayer.netId == whoUpdated)
                return;
            AddedMaterials = addedMaterials;
            Progress = progress;
            ProgressStep = progressStep;
            buildStepByStep.COOP_ApplyBuildProgressFromServer();
        }
        [TargetRpc]
        void RpcRollbackProgress(NetworkConnection target, int[] materials, int progress, int progressStep)
        {
            AddedMaterials = materials;
            Progress = progress;
            ProgressStep = progressStep;
            buildStepByStep.COOP_RollbackBuildProgress();
        }
        [TargetRpc]
        void RpcRollbackGrinding(NetworkConnection target, int[] materials, int progress, int progressStep)
        {
            AddedMaterials = materials;
            Progress = progress;
            ProgressStep = progressStep;
            buildStepByStep.COOP_RollbackGrindingProgress();
        }
    }
}
