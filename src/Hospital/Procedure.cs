/*
 * Base class for salon procedures, and the global using opens the Hospital namespace to every file
 * in the project. A procedure becomes active through StartProcedure or SetProcedureTrue.
 * SetProcedureEnvironment swaps the camera, light and gravity for the zone's and saves the old
 * ones, and touch handlers move the tool holder and hide the cursor. GameEnd marks the procedure
 * complete and fires the zone's finish event. ReturnProcedureSettings restores the saved
 * environment once.
 */
global using Hospital;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Hospital
{
    /// <summary>
    /// Base of every salon procedure: the zone environment, the tools, the customer's skin and the
    /// end of the procedure.
    /// </summary>
    public class Procedure : MonoBehaviour
    {
        // Each target is numbered as the makeup paint it enables.
        public enum ProcedureTargets
        {
            /// <summary>
            /// Matching numbers let a target be cast straight to a Makeup.PaintTarget and back.
            /// </summary>
            Face = (int)Makeup.PaintTarget.FaceMask,
            Brows = (int)Makeup.PaintTarget.Brows,
            Callus = (int)Makeup.PaintTarget.Callus,
            FootMask = (int)Makeup.PaintTarget.FootMask
        }

        [System.Serializable]
        public class Limiter
        {
            public Vector3 ClampPosition(Vector3 position, Vector3 min, Vector3 max)
            {
                // Each axis is clamped on its own: (5, 0, -3) between (-1, -1, -1) and (1, 1, 1)
                // gives (1, 0, -1). If min is above max on an axis, min wins, because Max is
                // applied last.
                return Vector3.Max(min, Vector3.Min(max, position));
            }
        }

        public GameObject toolHolder;
        public Limiter limiter;
        public List<ToolHandler> procedureTools;
        public CharacterSkin activeSkin;
        public Transform instantiatedSounds;
        public GameObject procedureCursor;
        public int win_ani_id;
        public ProcedureClock procedureClock;
        public CanvasHandler canvas;
        public Joystick rightJoystick;
        public Transform MakeupSpot;
        public MonoBehaviour game;

        [HideInInspector]
        public bool isActive, isComplete;
        [HideInInspector]
        public Level.ProcedureType procedureType;

        /// <summary>
        /// GameEnd reads currentSettings for the finish event. A null previousSettings means there
        /// is nothing to restore.
        /// </summary>
        private Level.ProcedureEnvironmentSettings currentSettings, previousSettings;

        public void StartProcedure()
        {
            isActive = true;
            isComplete = false;
        }

        public void SetProcedureType(int type)
        {
            procedureType = (Level.ProcedureType)type;
        }

        /// <summary>
        /// Applies the zone's camera, light and gravity, keeping the ones it replaces for
        /// ReturnProcedureSettings.
        /// </summary>
        public void SetProcedureEnvironment(Level.ProcedureEnvironmentSettings settings)
        {
            Camera camera = Camera.main;
            // The old values are saved before anything changes. Calls must alternate with
            // ReturnProcedureSettings, since a second call first would save the zone's own values
            // as the ones to restore.
            previousSettings = new Level.ProcedureEnvironmentSettings
            {
                orthographic = camera.orthographic,
                orthographicSize = camera.orthographicSize,
                fieldOfView = camera.fieldOfView,
                gravity = Physics.gravity
            };

            // Without a Level or a light, the saved lighting keeps its defaults, and the restore
            // skips the light the same way.
            if (Level.instance != null && Level.instance.currentLight != null)
            {
                previousSettings.lightingDirection = Level.instance.currentLight.transform.eulerAngles;
                previousSettings.lightingIntensity = Level.instance.currentLight.intensity;
                Level.instance.currentLight.transform.eulerAngles = settings.lightingDirection;
                Level.instance.currentLight.intensity = settings.lightingIntensity;
            }

            camera.orthographic = settings.orthographic;
            camera.orthographicSize = settings.orthographicSize;
            camera.fieldOfView = settings.fieldOfView;
            Physics.gravity = settings.gravity;

            currentSettings = settings;
        }

        /// <summary>
        /// Puts back the environment that SetProcedureEnvironment replaced and stops the procedure.
        /// </summary>
        public void ReturnProcedureSettings()
        {
            // The procedure stops even when there is nothing to restore.
            isActive = false;

            if (previousSettings == null) return;

            Camera.main.orthographic = previousSettings.orthographic;
            Camera.main.orthographicSize = previousSettings.orthographicSize;
            Camera.main.fieldOfView = previousSettings.fieldOfView;
            Physics.gravity = previousSettings.gravity;

            if (Level.instance != null && Level.instance.currentLight != null)
            {
                Level.instance.currentLight.transform.eulerAngles = previousSettings.lightingDirection;
                Level.instance.currentLight.intensity = previousSettings.lightingIntensity;
            }

            // Clearing the saved settings makes a second call only deactivate the procedure.
            previousSettings = null;
        }

        // The canvas back button leaves the procedure unfinished.
        public void PreviousState()
        {
            ReturnProcedureSettings();
        }

        // The cursor hints where to touch, so it hides while the tools follow a touch.
        public void MouseDown(RaycastHit hit)
        {
            procedureCursor.SetActive(false);
            // A press moves the tool holder at once, just as a hold does.
            MouseHold(hit);
        }

        public void MouseHold(RaycastHit hit)
        {
            // The holder jumps straight to the hit point, with no smoothing and no limiter
            // applied.
            toolHolder.transform.position = hit.point;
        }

        public void MouseUp()
        {
            procedureCursor.SetActive(true);
        }

        // Every procedure but the teeth one ends with the mouth closed.
        public void NotTeethAnimationController()
        {
            activeSkin.characterAnimator.SetBool("Teeth", false);
        }

        public void GameEnd()
        {
            // The complete flag is set before the event, so a listener that calls IsCompleteAll
            // counts this procedure as done.
            isActive = false;
            isComplete = true;
            // Nothing fires if no settings were applied or the event has no listener.
            currentSettings?.OnProcedureFinish?.Invoke();
        }

        public void SetProcedureTrue(TransferTarget panel)
        {
            isActive = true;
            TransferTo(panel);
        }

        public void TransferTo(TransferTarget target)
        {
            // The camera moves and turns together over one second. Earlier tweens are not killed,
            // so a second call during the move runs alongside the first.
            Camera.main.transform.DOMove(target.transform.position, 1f);
            Camera.main.transform.DORotateQuaternion(target.transform.rotation, 1f);
        }

        public bool IsCompleteAll()
        {
            // Only procedures on active objects are found, and this one always counts as done.
            // With three procedures and the other two complete, the result is true; with this one
            // alone, it is also true.
            return FindObjectsOfType<Procedure>().All(p => p == this || p.isComplete);
        }
    }
}
