[System.Serializable]
public class UIShopAudio
{
    public void Slot(int variant)
    {
        if (AudioManager.instance) AudioManager.instance.PlaySFX("SLOT_" + variant);
    }

    public void SlotLocked(int variant)
    {
        if (AudioManager.instance) AudioManager.instance.PlaySFX("SLOT_LOCKED_" + variant);
    }
}
