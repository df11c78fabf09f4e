/*
 * A game over screen whose button returns to the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour
{
    public void OnButtonClick()
    {
        SceneManager.LoadScene("MenuScene");
    }
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
