using UnityEngine;

/// <summary>
/// A makeup zone of the salon: the panel the view is transferred to and the makeup it enables.
/// </summary>
public class ZoneController : MonoBehaviour
{
    public TransferTarget panel;
    public Makeup makeup;

    public void EnableMakeUp(Procedure.ProcedureTargets target)
    {
        makeup.StartProcedure((Makeup.PaintTarget)target);
    }
}
