/*
 * After the first frame, sets up at most one map event: special offers are tried only when
 * SetRandomIslands returns false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlobalMapEventsController : MonoBehaviour
{
    [SerializeField]
    private SpecialOfferManager _specialOfferManager;
    [SerializeField]
    private RandomIslandGenerator _randomIslandGenerator;
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        if (_randomIslandGenerator.SetRandomIslands()) { }
        else if (_specialOfferManager.SetSpecialOffers()) { }
    }
}
