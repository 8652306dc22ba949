using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class de sinais informantes para as pontas do rover
/// </summary>
public abstract class RoverTipHandler : MonoBehaviour
{


    /// <summary>
    /// Função que liga e desliga as transformações usadas pela base para detectar as batidas
    /// </summary>
    /// <param name="value">Ligado ou desligado</param>
    public virtual void ToggleActive(bool value){
        // Every subclass must override this; calling the base version throws.
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Função que verifica se alguma ponta detectou batida
    /// </summary>
    /// <param name="rayBoxes">Transforms a serem verificadas</param>
    /// <returns>Se não está detectando batida</returns>
    public static bool checkMoveForeach(List<RayBox> rayBoxes){
        // Starts as true, so an empty list means the move is allowed.
        bool result = true;
        foreach(RayBox rayBox in rayBoxes){
            // Any single hit blocks the move, so the loop stops at the first RayBox that reports
            // one and skips the rest.
            if(rayBox.raycast()){
                result = false; break;
            }
        }
        return result;
    }

    /// <summary>
    /// Função que retorna todos os TipRayBoxes
    /// </summary>
    /// <returns></returns>
    public abstract TipRayBoxes getRayBoxes();

    /// <summary>
    /// Class que armazena todos os rayBoxes das pontads
    /// </summary>
    public abstract class TipRayBoxes
    {
        /// <summary>
        /// Toogles all raybox active
        /// </summary>
        public abstract void ToogleActive(bool value);

        /// <summary>
        /// Check when it is only the tip moving and going forward
        /// </summary>
        /// <returns>Can move or not</returns>
        public abstract bool CheckForwardMoveOnlyTip();
        /// <summary>
        /// Check when it is only the tip moving and going right
        /// </summary>
        public abstract bool CheckRightMoveOnlyTip();
        /// <summary>
        /// Check when it is only the tip moving and going backward
        /// </summary>
        public abstract bool CheckBackwardMoveOnlyTip();
        /// <summary>
        /// Check when it is only the tip moving and going left
        /// </summary>
        public abstract bool CheckLeftMoveOnlyTip();
        /// <summary>
        /// Check when it is only the tip moving and going up
        /// </summary>
        public abstract bool CheckUpMoveOnlyTip();
        /// <summary>
        /// Check when it is only the tip moving and going down
        /// </summary>
        public abstract bool CheckDownMoveOnlyTip();

        /// <summary>
        /// Check when it is all the crane moving forward
        /// </summary>
        public abstract bool CheckForwardMoveAllCrane();
        /// <summary>
        /// Check when it is all the crane moving right
        /// </summary>
        public abstract bool CheckRightMoveAllCrane();
        /// <summary>
        /// Check when it is all the crane moving backward
        /// </summary>
        public abstract bool CheckBackwardMoveAllCrane();
        /// <summary>
        /// Check when it is all the crane moving left
        /// </summary>
        public abstract bool CheckLeftMoveAllCrane();
        /// <summary>
        /// Check when it is all the crane moving up
        /// </summary>
        public abstract bool CheckUpMoveAllCrane();
        /// <summary>
        /// Check when it is all the crane moving down
        /// </summary>
        public abstract bool CheckDownMoveAllCrane();
    }

}
