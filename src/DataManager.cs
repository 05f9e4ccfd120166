/*
 * Loads the saved currencies, the no-ads flag and LevelManager's static level and progress from
 * PlayerPrefs in Awake, and writes them back on Save. Awake must run before anything reads
 * instance or those static level fields. Money changes go through AddMoney, which saves at once
 * and then refreshes UIManager's money text, so UIManager.instance must exist by then.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    public static DataManager instance;

    public bool noAds;
    public int money;
    public int ruby;

    private void Awake()
    {
        instance = this;

        // The "noAds" key is the one ADManager writes on the purchase.
        noAds = PlayerPrefs.GetInt("noAds", 0) == 1;
        money = PlayerPrefs.GetInt("money", 0);
        ruby = PlayerPrefs.GetInt("ruby", 0);
        // The level lives in LevelManager's static fields, so it is loaded whether or not a
        // LevelManager exists yet.
        LevelManager.level = PlayerPrefs.GetInt("level", 0);
        LevelManager.levelProgress = PlayerPrefs.GetFloat("levelProgress", 0f);
    }

    public void Save()
    {
        // Save only queues the level values; the PlayerPrefs.Save inside SaveMoney writes them to
        // disk together with the money.
        PlayerPrefs.SetInt("level", LevelManager.level);
        PlayerPrefs.SetFloat("levelProgress", LevelManager.levelProgress);
        SaveMoney();
    }

    public void SaveMoney()
    {
        PlayerPrefs.SetInt("money", money);
        PlayerPrefs.SetInt("ruby", ruby);
        PlayerPrefs.Save();
    }

    public void AddMoney(int amount, bool ruby)
    {
        // The ruby parameter hides the field of the same name, so the field is reached as
        // this.ruby. A negative amount subtracts.
        if (ruby) this.ruby += amount;
        else money += amount;
        SaveMoney();
        UIManager.instance.UpdateMoneyText(true, ruby);
    }
}
