/*
 * Extends Procedure with the settings a blob step needs, all assigned from outside: a tool, a
 * canvas, environment settings, a blob prefab with a count and two lists of spawn transforms.
 * Private fields hold the generated blobs, the last blob handled and flags for movement, zoom and
 * generation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Blobs : Procedure
{
    public ToolHandler tool;

    public Level.ProcedureEnvironmentSettings enironmentSettings;

    public CanvasHandler canvas;

    public float maxCameraOffset;

    public int blobsCount;

    public GameObject blobPrefab;

    public List<Transform> blobSpawns;

    public List<Transform> specialSpawns;

    public bool foot;

    private List<Blob> generatedBlobs;

    private int generatedBlobsCount;

    private Vector3 moveDirection;

    private bool isMoving;

    private bool isOn;

    private bool blobFounded;

    private bool zoomed;

    private bool blobsGenerated;

    private Blob lastBlob;

    private void FixedUpdate()
    {
    }

    private void Update()
    {
    }

    public void Zoom()
    {
    }

    public void StartSkinProcedure()
    {
    }

    public bool CheckFootBlobs()
    {
        return default;
    }

    public void GenerateBlobs()
    {
    }

    public void GenerateSpecial()
    {
    }

    public void FindBlob()
    {
    }

    public void RemoveBlob(GameObject blob)
    {
    }

    public void FinishBlobProcedure()
    {
    }
}
