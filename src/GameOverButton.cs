/*
 * Hooks its Button to load the main_menu scene; the listener is added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameOverButton : MonoBehaviour
{
    private Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Click);
    }
    void Click()
    {
        SceneManager.LoadScene("main_menu");
    }
    void OnDestroy()
    {
        button.onClick.RemoveListener(Click);
    }
}
