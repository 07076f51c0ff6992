/*
 * On any trigger entry, hands this collider to Player, which keeps its tag for the material check.
 */
using UnityEngine;

public class ColliderName : MonoBehaviour
{
    [SerializeField] private Player player;
    private Collider col;

    void Awake()
    {
        col = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        player.ColliderMessage(col);
    }
}
