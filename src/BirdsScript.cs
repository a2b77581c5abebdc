/*
 * Creates a fixed pool of 10 inactive birds under birdsContainer in Start. At random 2–10 s
 * intervals it launches a group of 1–4 birds from the left edge with one shared height, direction
 * and speed. A group starts only if enough birds are free, and birds go back to the pool by
 * deactivating themselves.
 */
using UnityEngine;

public class BirdsScript : MonoBehaviour
{
    private int maxBirdsCount = 10;
    private GameObject[] birds;
    public GameObject birdsContainer;

    private float localTimer;
    private float nextGroupTime;

    private int birdsAvailable;

    void Awake()
    {
    }

    void Start()
    {
        birds = new GameObject[maxBirdsCount];
        for (int i = 0; i < maxBirdsCount; i++)
        {
            birds[i] = Instantiate(Resources.Load(GameState.prefabsPath + "bird"), Vector2.zero, Quaternion.identity) as GameObject;
            birds[i].SetActive(false);
            birds[i].transform.parent = birdsContainer.transform;
        }
        CountAvailableBirds();
        nextGroupTime = 0;
    }

    void Update()
    {
        CountAvailableBirds();
        localTimer += Time.deltaTime;

        // nextGroupTime starts at 0, so the first group is launched on the first frame.
        if (localTimer > nextGroupTime)
        {
            // The integer Random.Range excludes 5, so a group has 1 to 4 birds.
            int groupSize = UnityEngine.Random.Range(1, 5);
            if (birdsAvailable >= groupSize)
            {
                // The start height falls within the middle half of the camera's vertical view.
                float height = UnityEngine.Random.Range(-Camera.main.orthographicSize, Camera.main.orthographicSize) * 0.5f;
                Vector3 direction = new Vector3(1, UnityEngine.Random.Range(0.01f, 0.3f), 0);
                float speed = UnityEngine.Random.Range(1.0f, 2.0f);
                Vector2 startPos = new Vector2(-GameState.canvasWidth, height);
                bool first = true;
                for (int i = 0; i < groupSize; i++)
                {
                    float flapSpeed = UnityEngine.Random.Range(0.2f, 0.4f);
                    GameObject bird = getNextAvailable();
                    if (bird != null)
                    {
                        bird.transform.position = startPos;
                        bird.GetComponent<BirdScript>().flapSpeed = flapSpeed;
                        bird.GetComponent<BirdScript>().speed = speed;
                        bird.GetComponent<BirdScript>().direction = direction;
                        // The leading bird is always type 0; each follower is type 1 with a 20%
                        // chance.
                        bird.GetComponent<BirdScript>().type = first ? 0 : (UnityEngine.Random.value > 0.8f ? 1 : 0);
                        bird.SetActive(true);
                        // Each follower starts 0.4 further left, because the integer range (1, 2)
                        // always gives 1, and shifted by -0.4, 0 or +0.4 vertically.
                        startPos = startPos + new Vector2(-UnityEngine.Random.Range(1, 2), UnityEngine.Random.Range(-1, 2)) * 0.4f;
                        first = false;
                    }
                }
            }
            // An interval measured from the reset of localTimer below, not an absolute time.
            nextGroupTime = UnityEngine.Random.Range(2.0f, 10.0f);
            localTimer = 0;
        }
    }

    private void CountAvailableBirds()
    {
        int count = 0;
        for (int i = 0; i < maxBirdsCount; i++)
        {
            if (!birds[i].activeSelf) count++;
        }
        birdsAvailable = count;
    }

    private GameObject getNextAvailable()
    {
        for (int i = 0; i < maxBirdsCount; i++)
        {
            if (!birds[i].activeSelf)
            {
                return birds[i];
            }
        }
        return null;
    }
}
