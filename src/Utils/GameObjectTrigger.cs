/*
 * Raises OnTrigger whenever the assigned GameObject enters this object's collider, which Awake
 * switches to trigger mode.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Utils
{
  [RequireComponent(typeof(Collider))]
  public class GameObjectTrigger : MonoBehaviour {
    private void Awake() {
      GetComponent<Collider>().isTrigger = true;
    }

    public UnityEvent OnTrigger;
    public GameObject GameObject;

    private void OnTriggerEnter(Collider other) {
      // Colliders on children of the assigned object do not match here.
      if (other.gameObject.Equals(GameObject)) {
        OnTrigger.Invoke();
      }
    }
  }
}
