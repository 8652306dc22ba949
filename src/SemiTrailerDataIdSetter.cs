/*
 * Gives chosen scene trailers their inspector-set ids in Awake through SemiTrailerData.SetId,
 * which also refreshes their water device ids before any save or load matching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SemiTrailerDataIdSetter : MonoBehaviour
{
    [SerializeField] List<SemiTrailerWithId> semiTrailers = new List<SemiTrailerWithId>();

    [Serializable]
    public class SemiTrailerWithId
    {
        public SemiTrailerData semiTrailer;
        public int id;
    }
    private void Awake()
    {
        for (int i = 0; i < semiTrailers.Count; i++)
        {
            semiTrailers[i].semiTrailer.SetId(semiTrailers[i].id);
        }
    }
}
