/*
 * Menu script. On start it saves a random character if none is stored yet. Its public methods
 * store a chosen character and load the level scene, swap from the main menu to the character
 * panel, or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonResponder : MonoBehaviour
{
    public GameObject mainMenu;
    public GameObject selectCharacters;
    void Start()
    {
        string character = PlayerPrefs.GetString("character");
        // PlayerPrefs.GetString returns an empty string for a missing key, so this branch runs
        // when no character has been saved.
        if (character == null || character.Equals(string.Empty))
        {
            string[] chars = { "cynorel", "prinomex", "zenlebex" };
            // Next's upper bound is exclusive, so each of the three names can be picked.
            int randomChoice = new System.Random().Next(chars.Length);
            PlayerPrefs.SetString("character", chars[randomChoice]);
        }
    }
    public void ChooseCharCynorel()
    {
        PlayerPrefs.SetString("character", "cynorel");
        SceneManager.LoadScene("level2");
    }
    public void ChooseCharZenlebex()
    {
        PlayerPrefs.SetString("character", "zenlebex");
        SceneManager.LoadScene("level2");
    }
    public void ChooseCharPrinomex()
    {
        PlayerPrefs.SetString("character", "prinomex");
        SceneManager.LoadScene("level2");
    }
    public void LoadGame()
    {
        mainMenu.SetActive(false);
        selectCharacters.SetActive(true);
    }
    public void QuidGame()
    {
        Application.Quit();
    }
}
