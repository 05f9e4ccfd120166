/*
 * Extends Procedure with two Ink Painter paint canvases, one per layer, a reference for the active
 * one, and fields for movement, a paint value and a DOTween loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Es.InkPainter;

public class Callus : Procedure
{
    public Level.ProcedureEnvironmentSettings environmentSettings;

    public PaintCanvas firstLayerPaint;

    public PaintCanvas secondLayerPaint;

    private PaintCanvas currentPaint;

    private Vector3 moveDirection;

    private bool isMoving;

    private bool isOn;

    private bool isMoved;

    private bool noAnimation;

    private float paintValue;

    /// <summary>
    /// Keeping the DOTween Tween handle lets the loop be stopped or paused later.
    /// </summary>
    private Tween loop;

    public void StartProcedure()
    {
    }

    private void Start()
    {
    }

    private void FixedUpdate()
    {
    }

    private void Update()
    {
    }

    private void CheckProgress()
    {
    }

    public void SwitchTools(bool final)
    {
    }

    private void FinishProcedure()
    {
    }
}
