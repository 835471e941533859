/*
 * Unity component whose Start method is empty, adding no behaviour.
 */
using UnityEngine;

public class O_EnemyHpBar : MonoBehaviour
{
    void Start()
    {
   
    }
}
