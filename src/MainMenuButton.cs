/*
 * Hooks its Button to load the level2 scene; the listener is added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class MainMenuButton : MonoBehaviour
{
    private Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
    }
    void Click()
    {
        SceneManager.LoadScene("level2");
    }
    void OnDestroy()
    {
        button.onClick.RemoveListener(Click);
    }
}
