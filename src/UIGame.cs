/*
 * Game screen holding the procedure progress widget and the sprites for procedure icons.
 */
using static Level;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGame : UIScreen
{
    public UIProgress proceduresProgress;
    public Sprite[] proceduresIcons;

    public void InitializeProcedures(List<ProcedureType> procedures)
    {
        
    }

    public void ProgressProcedures()
    {
        
    }
}
