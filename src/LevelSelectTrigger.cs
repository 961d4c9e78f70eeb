/*
 * Selects the configured level whenever any collider enters this trigger.
 */
using Game;
using UnityEngine;

public class LevelSelectTrigger : MonoBehaviour
{
    public GameManager.GameLevel Level;
    
    private void OnTriggerEnter(Collider other)
    {
        GameManager.SelectLevel(Level);
    }

}
