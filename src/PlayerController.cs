/*
 * Extends Player with serializable helpers, each bound to this player in Awake. Each helper's
 * Reload restores one aspect for a new run: the start pose, the parts and the length, the animated
 * body, the start size, and the upgraded speed. The helpers need Awake to have run first, since
 * they hold their owner only after Init. ResetPlayerStats clears the run flags.
 */
using System.Collections.Generic;
using DG.Tweening;
using Lofelt.NiceVibrations;
using UnityEngine;

public class PlayerController : Player
{
    [System.Serializable]
    public class PlayerLenght
    {
        public int PlayerID;
        /// <summary>
        /// This holds the number of active parts, set by ReestablishPartLenght.
        /// </summary>
        public float Lenght;
    }

    // Puts the player back where the level started it.
    [System.Serializable]
    public class TransformController
    {
        private PlayerController player;
        private Vector3 startPosition;
        private Quaternion startRotation;

        public void Init(PlayerController owner)
        {
            player = owner;
            // The pose is captured at Awake, in parent space, so Reload always returns to where
            // the player was when it woke.
            startPosition = owner.transform.localPosition;
            startRotation = owner.transform.localRotation;
        }

        public void Reload()
        {
            // Tweens are killed first so that none can move the player after the reset.
            player.transform.DOKill();
            player.transform.localPosition = startPosition;
            player.transform.localRotation = startRotation;
        }
    }

    // The body parts, head first.
    [System.Serializable]
    public class MeshController
    {
        public List<PlayerPart> currentPlayerParts;
        private PlayerController player;

        public void Init(PlayerController owner)
        {
            player = owner;
        }

        public void Reload()
        {
            // The list is rebuilt from all children, inactive included, before each part reloads.
            // A part hidden last run is counted below only if its Reload shows it again.
            currentPlayerParts = new List<PlayerPart>(player.GetComponentsInChildren<PlayerPart>(true));
            foreach (PlayerPart part in currentPlayerParts)
            {
                part.Reload();
            }
            ReestablishPartLenght();
        }

        // Parts that are gone no longer count to the length.
        public void ReestablishPartLenght()
        {
            // Unity's null check also catches destroyed parts. With 5 parts, one destroyed and one
            // hidden, 3 remain and the length becomes 3.
            currentPlayerParts.RemoveAll(part => part == null || !part.gameObject.activeSelf);
            player.playerLenght.Lenght = currentPlayerParts.Count;
        }
    }

    // Back from the ragdoll to the animated body.
    [System.Serializable]
    public class RigController
    {
        private PlayerController player;

        public void Init(PlayerController owner)
        {
            player = owner;
        }

        public void Reload()
        {
            player.ragdoll.ragdoll.gameObject.SetActive(false);
            // Animation is turned back on once the ragdoll is hidden.
            player.anim.enabled = true;
            player.rg.isKinematic = false;
            player.rg.detectCollisions = true;
        }
    }

    [System.Serializable]
    public class SizeController
    {
        public float startSize = 1f;
        public float size = 1f;
        private PlayerController player;

        public void Init(PlayerController owner)
        {
            player = owner;
        }

        public void Reload()
        {
            // A startSize of 1.2 gives a size of 1.2 and a uniform scale of 1.2.
            size = startSize;
            player.transform.localScale = Vector3.one * size;
        }
    }

    // The bought speed upgrade sets the player's speed.
    [System.Serializable]
    public class UpgradesController
    {
        public Upgrade speedUpgrade;
        private PlayerController player;

        public void Init(PlayerController owner)
        {
            player = owner;
        }

        public void Reload()
        {
            // ResetPlayerStats copies speed into currentSpeed, so this must run before it for the
            // new speed to take effect.
            player.speed = speedUpgrade.GetAutoUpgradeValue();
        }
    }

    public int feverModePoints = 10;
    public PlayerLenght playerLenght;
    public TransformController transformController;
    public MeshController meshController;
    public RigController rigController;
    public SizeController sizeController;
    public UpgradesController upgradesController;

    private void Awake()
    {
        // Init only stores the owner, and for the transform helper the start pose; a Reload before
        // this would find no player.
        transformController.Init(this);
        meshController.Init(this);
        rigController.Init(this);
        sizeController.Init(this);
        upgradesController.Init(this);
    }

    public void Taptic()
    {
        // This plays whether or not Settings.withHaptic is on.
        HapticPatterns.PlayPreset(HapticPatterns.PresetType.LightImpact);
    }

    public void ActiveFeverMode()
    {
        feverMode = true;
    }

    public void DeactiveFeverMode()
    {
        feverMode = false;
    }

    public void Appear(AppearType type)
    {
        gameObject.SetActive(true);
        // Only Jump animates; any other type just shows the player at its current scale.
        if (type == AppearType.Jump)
        {
            transform.localScale = Vector3.zero;
            // The tween ends at the helper's current size, so a size of 1.2 appears at 1.2, not 1.
            transform.DOScale(sizeController.size, 0.35f).SetEase(Ease.OutBack);
        }
    }

    public void ResetPlayerStats()
    {
        dead = false;
        feverMode = false;
        // The current speed restarts from speed, which the upgrade Reload sets.
        currentSpeed = speed;
    }
}
