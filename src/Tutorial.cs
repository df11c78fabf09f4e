using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public List<string> texts;
    /// <summary>
    /// Index of the shown page; kept between 0 and the last index.
    /// </summary>
    int page = 0;

    public void OnClickCloseButton()
    {
        this.gameObject.SetActive(false);
    }

    public void OnClickPreviousButton()
    {
        if (page > 0)
        {
            page -= 1;
            transform.Find("Description").GetComponent<Text>().text = texts[page];
        }
    }

    public void OnClickNextButton()
    {
        // An empty list gives Count - 1 of -1, so page never advances.
        if (texts != null && page < texts.Count - 1)
        {
            page += 1;
            transform.Find("Description").GetComponent<Text>().text = texts[page];
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
