using UnityEngine;

/// <summary>
/// Only holds a GameController field, which is never assigned.
/// </summary>
public class statepanel : MonoBehaviour
{

  private GameController gameController;
  // Start is called before the first frame update
  void Start()
  {
    
  }

  // Update is called once per frame
  void Update()
  {
    
  }
}
