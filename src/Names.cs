/*
 * Loads newline-separated word lists from text assets in Awake and drops first names longer than 9
 * characters and last names longer than 12. It then serves random picks from these lists and from
 * a sprite array. The name and hobby getters need Awake to have run first. An empty list makes its
 * getter throw, because Random.Range(0, 0) returns 0 and index 0 is out of range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Names : MonoBehaviour
{
    public TextAsset femaleNamesAsset;
    public TextAsset maleNamesAsset;
    public TextAsset lastNamesAsset;
    public TextAsset hobbies;
    public Sprite[] countries;

    /// <summary>
    /// Null until Awake fills them.
    /// </summary>
    private List<string> femaleNames, maleNames, lastNames, hobbiesStrings;

    private void Awake()
    {
        femaleNames = Lines(femaleNamesAsset);
        maleNames = Lines(maleNamesAsset);
        lastNames = Lines(lastNamesAsset);
        hobbiesStrings = Lines(hobbies);
        // Runs after all four lists are loaded. Hobbies are not filtered here; GetHobby handles
        // long ones instead.
        RemoveOversize();
    }

    /// <summary>
    /// One entry a line, blank lines and surrounding spaces dropped.
    /// </summary>
    private List<string> Lines(TextAsset asset)
    {
        List<string> lines = new List<string>();
        // Splitting on '\n' leaves a '\r' on CRLF lines, and Trim strips it along with spaces, so
        // "Anna\r\n" yields "Anna".
        foreach (string line in asset.text.Split('\n'))
        {
            if (line.Trim().Length > 0)
                lines.Add(line.Trim());
        }
        return lines;
    }

    private void RemoveOversize(){
        // These limits match the while-loop bounds in the getters: 9 for first names and 12 for
        // last names.
        femaleNames.RemoveAll(x => x.Length > 9);
        maleNames.RemoveAll(x => x.Length > 9);
        lastNames.RemoveAll(x => x.Length > 12);
    }

    public string GetFemaleName(){
        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Count-1 can be drawn.
        string s = femaleNames[Random.Range(0, femaleNames.Count)];
        char[] c = s.ToCharArray();
        System.Random r = new System.Random();

        while(s.Length > 9){
            if (r.Next() % 2 == 0){
                c[Random.Range(0, c.Length-1)] = '\0';
                s = new string(c);
            }
            else{
                int index;
                do{
                    index = Random.Range(0, femaleNames.Count);
                }while(femaleNames[index].Length >= 9);

                s = string.Join(" ", s, new string(femaleNames[index].ToCharArray()));
            }
        }

        return s;
    }

    public string GetMaleName(){
        string s = maleNames[Random.Range(0, maleNames.Count)];

        char[] c = s.ToCharArray();
        System.Random r = new System.Random();
        
        while(s.Length > 9){
            if (r.Next() % 2 == 0){
                c[Random.Range(0, c.Length-1)] = '\0';
                s = new string(c);
            }
            else{
                int index;
                do{
                    index = Random.Range(0, maleNames.Count);
                }while(maleNames[index].Length >= 9);

                s = string.Join(" ", s, new string(maleNames[index].ToCharArray()));
            }
        }

        return s;
    }

    public string GetLastName(){
        string s = lastNames[Random.Range(0, lastNames.Count)];
        char[] c = s.ToCharArray();

        System.Random r = new System.Random();
        
        while(s.Length > 12){
            if (r.Next() % 2 == 0){
                c[Random.Range(0, c.Length)] = '\0';
                s = new string(c);
            }
            else{
                int index;
                do{
                    index = Random.Range(0, lastNames.Count);
                }while(lastNames[index].Length >= 12);

                s = string.Join(" ", s, new string(lastNames[index].ToCharArray()));
            }
        }

        return s;
    }

    public string GetHobby(){
        string s = hobbiesStrings[Random.Range(0, hobbiesStrings.Count)];
        // A hobby longer than 12 characters gets a second hobby under 12 characters appended after
        // a space. For example, a 14-character pick plus a 10-character one gives 25 characters.
        // The loop ends only if at least one hobby is shorter than 12.
        if(s.Length > 12){
            int index;
            do{
                index = Random.Range(0, hobbiesStrings.Count);
            }while(hobbiesStrings[index].Length >= 12);
            s = string.Join(" ", s, new string(hobbiesStrings[index].ToCharArray()));
        }

        return s;    
    }

    public Sprite GetCountries(){
        return countries[Random.Range(0, countries.Length)];
    }
}
