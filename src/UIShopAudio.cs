/// <summary>
/// Builds sound names from a variant: variant 2 plays "SLOT_2" or "SLOT_LOCKED_2" through
/// AudioManager.
/// </summary>
[System.Serializable]
public class UIShopAudio
{
    public void Slot(int variant)
    {
        AudioManager.instance.PlaySFX("SLOT_" + variant);
    }

    public void SlotLocked(int variant)
    {
        AudioManager.instance.PlaySFX("SLOT_LOCKED_" + variant);
    }
}
