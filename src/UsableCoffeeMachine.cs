/*
 * Can be used once: it plays a sound, makes the enemy chase toward the machine, and ten seconds
 * later spawns coffeePrefab in front of it.
 */
using UnityEngine;
public class UsableCoffeeMachine : Usable
{
    public GameObject coffeePrefab;
    private bool used;
    public override bool CurrentlyUsable()
    {
        return !used;
    }
    public override void Use()
    {
        if (CurrentlyUsable())
        {
            used = true;
            GetComponent<AudioSource>().Play();
            Invoke("GenerateCoffee", 10);
            GameObject.FindGameObjectWithTag("Enemy").GetComponent<AiFsm>().forceChase = transform;
        }
    }

    public void GenerateCoffee()
    {
        // The copy is a child of the machine, placed 0.35 units along the machine's forward
        // direction.
        Instantiate(coffeePrefab, transform).transform.position = transform.position + transform.rotation * Vector3.forward * 0.35f;
    }
}
