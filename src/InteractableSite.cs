/*
 * Marks a spot the player can use. A Player-tagged collider entering its 2D trigger shows the tip
 * and enables interaction, and leaving hides the tip again. While interaction is enabled, pressing
 * E runs the action chosen by interactType.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InteractableSite : MonoBehaviour
{
    public GameObject tipObject;
    public InteractType interactType;
    public List<int> paramsInt;
    public List<string> paramsString;
    private bool _canInteract = false;
    private void OnEnable()
    {
        // The tip starts hidden each time the object is enabled, while _canInteract keeps its last
        // value.
        tipObject.SetActive(false);
    }
    // 无差别行为
    private void ChangeInteractableState(bool toState)
    {
        tipObject.SetActive(toState);
        _canInteract = toState;
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        
        if (collision.CompareTag("Player"))
        {
            ChangeInteractableState(true);
            Debug.Log("can interact with :" + gameObject.name);
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            ChangeInteractableState(false);
            Debug.Log("can not interact with :" + gameObject.name);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log(this._canInteract);
        }
        // E acts only while a player is inside the trigger; Space just logs the flag.
        if (Input.GetKeyDown(KeyCode.E) && this._canInteract)
        {
            HandleInteraction();
        }
    }

    private void HandleInteraction()
    {
        Debug.Log("HandleInteraction" + this.interactType.ToString());
        // EnterSea loads the GameSea scene through the transition manager, and Shibei opens the
        // player's dialogue; any other type does nothing.
        switch(this.interactType)
        {
            case InteractType.EnterSea:
                {
                    MaskTransitions.TransitionManager.Instance.LoadLevel("GameSea", 0);
                    break;
                }
            case InteractType.Shibei:
                {
                    Trigger();
                    break;
                }
        }
    }

    public void Trigger()
    {
        // Expects the Player-tagged object to carry a PlayerControlLand component.
        var player = GameObject.FindGameObjectWithTag("Player");
        player.GetComponent<PlayerControlLand>().TriggerDiaLo();
    }

}
