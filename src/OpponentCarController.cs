/*
 * Shows a name-and-distance plate over another racer's car and binds that car to the racer's
 * profile from the room. The plate is shown on enable and hidden on disable or destroy. Its text
 * is recomputed each frame only while the child Player component is disabled.
 * SetProfileForPlayerId must run first, because without a profile the plate stays empty.
 */
using UnityEngine;
using BrireZo.DirtTrackin;

public class OpponentCarController : MonoBehaviour
{
    private BrireZo.DirtTrackin.Player _player;
    private TextMesh _namePlateTextMesh;

    public RacerProfile RacerProfileInstance;

    public void Awake()
    {
        _player = GetComponentInChildren<Player>();
        _namePlateTextMesh = GetComponentInChildren<TextMesh>();
    }

    public void OnEnable()
    {
        // Clears text left over from an earlier activation before the plate reappears.
        _namePlateTextMesh.text = string.Empty;
        _namePlateTextMesh.gameObject.SetActive(true);
    }

    public void Update()
    {
        if (!_player.enabled)
        {
            UpdateDistanceNameplate();
        }
    }

    public void OnDisable()
    {
        _namePlateTextMesh.text = string.Empty;
        _namePlateTextMesh.gameObject.SetActive(false);
    }

    public void OnDestroy()
    {
        _namePlateTextMesh.gameObject.SetActive(false);
    }

    private void UpdateDistanceNameplate()
    {
        // Without a profile or a name, the plate keeps whatever text it already has.
        if (RacerProfileInstance == null ||  string.IsNullOrEmpty(RacerProfileInstance.PlayerUserName))
            return;

        // Measures the distance to the car held by the Player singleton, not to this object's own
        // child Player.
        float distanceFromDriver = Vector3.Distance(Player.Instance.transform.position, transform.position);

        // Below 8 units the plate is cleared and above 9 it is filled. Between 8 and 9 the text is
        // left as it was, so the plate does not flicker around a single threshold.
        if(distanceFromDriver < 8f)
        {
            _namePlateTextMesh.text = string.Empty;           
        }

        if(distanceFromDriver > 9f)
        {
            // Cuts the name to 12 characters and scales the distance by 3.28084, rounded to whole
            // feet; 10 units prints "33ft".
            _namePlateTextMesh.text = string.Format("{0} - {1:0ft}", RacerProfileInstance.PlayerUserName.Substring(0, Mathf.Min(RacerProfileInstance.PlayerUserName.Length, 12)), distanceFromDriver * 3.28084f);
        }
    }

    public void SetProfileForPlayerId(string playerId)
    {
        // Looks up the profile in the room's player table by its id.
        RacerProfileInstance = PhotonNetworkManager.Instance.PlayersInRoom[playerId];

        if (ApplicationManager.Instance.CurrentCarType == DirtTrackinConstants.CarType.LateModel)
        {
            Debug.Log(string.Format("SetProfileForPlayerId - Call initCarVisuals on {0} - {1}", playerId, name));

            if (RacerProfileInstance == null)
            {
                Debug.LogError(string.Format("Racer profile is null on {0}", name));
                return;
            }

            else
            {
                Debug.Log(string.Format("Will call Init Car visuals for Racer profile {0}...", RacerProfileInstance));
            }
                    

            // Car visuals are initialised only for the LateModel car type.
            GetComponent<LateModelCustomization>().InitCarVisuals(RacerProfileInstance);
        }

        // Stores this car's AI controller on the profile so code holding the profile can reach
        // this car.
        RacerProfileInstance.IrdsCarControllerAIOpponentInstance = GetComponent<IRDSCarControllerAI>();
    }
}
