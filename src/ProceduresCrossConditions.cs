/*
 * Chooses the next head or foot step from other procedures' completion flags. It either starts a
 * shave procedure on a zone panel or enables a makeup target on the zone controller of
 * Galaxy._environment.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ProceduresCrossConditions
{
    public static void CheckAllHeadConditions()
    {
        // Does nothing until makeup is complete. Unshaved brows come first; with brows done,
        // unfinished chin waxing enables Brows makeup, and once both are done the head is marked
        // complete.
        if (MakeUpCondition.Singleton.isComplete)
            if (!ShaveBrows.Singleton.isComplete)
                ShaveBrows.Singleton.SetProcedureTrue(Galaxy._environment.GetComponent<MakeupZoneController>().panel);
            else if (!ChinWaxing.Singleton.isComplete)
                Galaxy._environment.GetComponent<MakeupZoneController>().EnableMakeUp(Procedure.ProcedureTargets.Brows);
            else
            {
                HeadCondition.Singleton.isComplete = true;
            }
    }

    public static void CheckFootConditions()
    {
        // The checks have a fixed priority. A finished grinder starts the blow dryer whatever else
        // is set; otherwise a finished dryer enables Callus, and a waxed foot alone enables
        // FootMask.
        if (FootGrinder.Singleton.isComplete)
            HeylsBlowDryer.Singleton.SetProcedureTrue(Galaxy._environment.GetComponent<FootMakeUpZoneController>().panel);
        else if (HeylsBlowDryer.Singleton.isComplete)
            Galaxy._environment.GetComponent<FootMakeUpZoneController>().EnableMakeUp(Procedure.ProcedureTargets.Callus);
        else if (FootCondition.Singleton.isWaxed)
            Galaxy._environment.GetComponent<FootMakeUpZoneController>().EnableMakeUp(Procedure.ProcedureTargets.FootMask);
    }
}
