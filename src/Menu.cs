/*
 * Main menu handlers: Play loads the game scene, Quit exits the application, and Options only logs
 * a message.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{
    public void OnClickPlayButton()
    {
        SceneManager.LoadScene("PlayScene");
    }
    public void OnClickOptionsButton()
    {
        Debug.Log("Not Implemented Yet");
    }
    public void OnClickQuitButton()
    {
        Application.Quit();
    }
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
