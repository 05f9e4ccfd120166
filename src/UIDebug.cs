/*
 * Gives debug controls that switch the gameplay camera between a chosen zoom preset and its normal
 * view, and swap the player between the first two operator skins. Each public method flips a
 * private flag, so repeated calls alternate between two states.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;
using Sirenix.Serialization;

public class UIDebug : UIScreen
{
    [SerializeField] public int devCameraPreset = 0;
    
    private bool devCameraChanged;

    private int currentSkin;

    public void ChangeCameraDev()
    {
        // The first call enters the preset view and the next call restores normal play, and so on.
        devCameraChanged = !devCameraChanged;
        if (devCameraChanged)
        {
            // A preset outside 0 to 5 keeps the current zoom but still turns aiming off and stops
            // rotation. For example, preset 2 zooms to 42.
            switch (devCameraPreset)
            {
                case 0: { GameplayCamera.instance.SetZoom(11f); break;  }
                case 1: { GameplayCamera.instance.SetZoom(27f); break;  }
                case 2: { GameplayCamera.instance.SetZoom(42f); break;  }
                case 3: { GameplayCamera.instance.SetZoom(57f); break;  }
                case 4: { GameplayCamera.instance.SetZoom(65f); break;  }
                case 5: { GameplayCamera.instance.SetZoom(100f); break; }
            }
            GameplayCamera.instance.SetPOV(supportAim: false);
            GameplayCamera.instance.Update();
            GameplayCamera.instance.startRotating = false;
        }
        else
        {
            // The normal zoom is 11, the same value as preset 0.
            GameplayCamera.instance.SetZoom(11f);
            GameplayCamera.instance.SetPOV(supportAim: true);
            GameplayCamera.instance.Update();
            GameplayCamera.instance.startRotating = true;
        }

    }

    public void ChangeSkinDebug()
    {
        // This alternates 0, 1, 0. Because the field starts at 0, the first call applies skin 1.
        currentSkin=1-currentSkin;
        switch (currentSkin)
        {
            case 0: { PlayerMovement.instance.ChangeSkin(Database.instance.operatorSkins[0]); break; }
            case 1: { PlayerMovement.instance.ChangeSkin(Database.instance.operatorSkins[1]); break; }
        }
    }
}
