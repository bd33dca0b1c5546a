/*
 * Assembles a random weapon at this object's position on Start and shows its stats window when the
 * player walks up. A hilt index from 0 to 3 selects both the handle prefab and the matching blade
 * list in MaterialHolder. Both parts are shifted by that handle's offsets, parented here and given
 * materials, and the blade's damage is then initialised.
 */
using UnityEngine;

public class ConstructWeapon : MonoBehaviour
{
    private MaterialHolder materialHolder;
    [SerializeField] private GameObject statsWindow;
    private GameObject blade;
    public GameObject handle;
    public bool isHeld = false;
    public int chosenHilt;

    void Start()
    {
        materialHolder = GameObject.Find("RoomManager").GetComponent<MaterialHolder>();
        // Integer Random.Range excludes 4, so handleObjects needs at least four entries in this
        // order.
        chosenHilt = Random.Range(0, 4);
        handle = Instantiate(materialHolder.handleObjects[chosenHilt].prefab, transform.position, Quaternion.identity);
        int optionSelection;

        // The cases differ only in the blade list and the offset entry, both tied to chosenHilt.
        switch(chosenHilt)
        {
            case 0:
                optionSelection = Random.Range(0, materialHolder.lHiltObjects.Count);
                blade = Instantiate(materialHolder.lHiltObjects[optionSelection], transform.position, Quaternion.identity);
                // Both parts receive the same offset, so their placement relative to each other
                // comes from the prefabs themselves.
                handle.transform.position += new Vector3(materialHolder.handleObjects[0].xOffset, materialHolder.handleObjects[0].yOffset, 0);
                blade.transform.position += new Vector3(materialHolder.handleObjects[0].xOffset, materialHolder.handleObjects[0].yOffset, 0);
                break;
            case 1:
                optionSelection = Random.Range(0, materialHolder.sHiltObjects.Count);
                blade = Instantiate(materialHolder.sHiltObjects[optionSelection], transform.position, Quaternion.identity);
                handle.transform.position += new Vector3(materialHolder.handleObjects[1].xOffset, materialHolder.handleObjects[1].yOffset, 0);
                blade.transform.position += new Vector3(materialHolder.handleObjects[1].xOffset, materialHolder.handleObjects[1].yOffset, 0);
                break;
            case 2:
                optionSelection = Random.Range(0, materialHolder.lShaftObjects.Count);
                blade = Instantiate(materialHolder.lShaftObjects[optionSelection], transform.position, Quaternion.identity);
                handle.transform.position += new Vector3(materialHolder.handleObjects[2].xOffset, materialHolder.handleObjects[2].yOffset, 0);
                blade.transform.position += new Vector3(materialHolder.handleObjects[2].xOffset, materialHolder.handleObjects[2].yOffset, 0);
                break;
            case 3:
                optionSelection = Random.Range(0, materialHolder.sShaftObjects.Count);
                blade = Instantiate(materialHolder.sShaftObjects[optionSelection], transform.position, Quaternion.identity);
                handle.transform.position += new Vector3(materialHolder.handleObjects[3].xOffset, materialHolder.handleObjects[3].yOffset, 0);
                blade.transform.position += new Vector3(materialHolder.handleObjects[3].xOffset, materialHolder.handleObjects[3].yOffset, 0);
                break;
        }

        handle.transform.parent = transform;
        blade.transform.parent = transform;
        // The handle's MaterialChooser may sit on a child, hence GetComponentInChildren; the
        // blade's must be on its root object.
        handle.GetComponentInChildren<MaterialChooser>().Run();
        blade.GetComponent<MaterialChooser>().Run();
        blade.GetComponent<WeaponDamage>().Run();
        // Toggling the active state makes Unity run OnDisable and OnEnable on this object and on
        // its newly parented children.
        gameObject.SetActive(false);
        gameObject.SetActive(true); 
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            // The window opens only for a weapon not yet held, while leaving the trigger always
            // closes it.
            if(!isHeld)
            {
                statsWindow.SetActive(true);
            }
        }
    }

     void OnTriggerExit2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            statsWindow.SetActive(false);
        }
    }
}
