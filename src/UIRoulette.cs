/*
 * Runs a prize wheel window: a hinge motor drives the wheel for one second, then it coasts until
 * Update sees it stop and pays the prize of the sector last left by a collision. Awake reads the
 * hinge and builds the ring of lights; OnOpen wires the buttons and fills the sectors with prizes,
 * and OnClose unwires them. The static rolling flag blocks closing and a second spin, and other
 * components read it.
 */
using Mimenia.SDK.GUI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK.Items;

public class UIRoulette : WindowBase
{
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private RectTransform detector;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button rollButton;
    [SerializeField]
    private Button rollButton2; 

    public Image pointImage;
    Image[] pointImages;

    public Transform roll;

    HingeJoint2D hinge;
    public Rigidbody2D rollerCircle; 
    public Text muxText;
    public UILocale extraBtnText;
    /// <summary>
    /// What a prize is worth in coins: a sector holds as many of its item as that buys.
    /// </summary>
    [SerializeField]
    private int prizeValue = 100;
    /// <summary>
    /// Motor speed as set on the hinge in the scene, read once in Awake so each spin's random
    /// factor scales that value, not the last spin's.
    /// </summary>
    float rollSpeed;

    private void ReGenPoints()
    {
        if (pointImages == null)
        {
            // Lights sit on a circle whose radius is the template's distance from its anchor.
            var range = pointImage.rectTransform.anchoredPosition.magnitude;
            var step = 360f / 32;
            pointImages = new Image[24];
            Image lastPointImage = null;
            var n = 0;
            // Of the 33 positions from 32 down to 0, 11.25 degrees apart, the nine multiples of 4
            // are skipped, leaving exactly 24 for the array; the template takes the first place
            // and clones fill the rest.
            for (var i = 32; i >= 0; i--)
            {
                if (i % 4 == 0) continue;
                if (lastPointImage == null)
                {
                    lastPointImage = pointImage;
                }
                else
                {
                    lastPointImage = GameObject.Instantiate(pointImage.gameObject).GetComponent<Image>();
                }

                lastPointImage.transform.parent = roll;
                lastPointImage.transform.localScale = Vector3.one;
                lastPointImage.rectTransform.anchoredPosition = new Vector2(Mathf.Sin(step * Mathf.Deg2Rad * i) * range, Mathf.Cos(step * Mathf.Deg2Rad * i) * range);
                pointImages[n++] = lastPointImage;
            }
        }
    }

    float lightTimer;
    int lightShift;
    void Update()
    {
        lightTimer -= Time.deltaTime;
        if (lightTimer < 0)
        {
            // Everything below, the stop check included, runs only on this 0.25 second tick.
            lightTimer = 0.25f;
        }
        else return;
        lightShift++;
        if (lightShift > 3)
        {
            lightShift = 0;
        }

        for (var i = 0; i < pointImages.Length; i++)
        {
            // Four colour phases shift by one each tick, so colors needs at least four entries.
            pointImages[i].color = colors[(lightShift + i) % 4];
        }

        // A spin ends in two stages: first its speed must fall below 100 in either direction, then
        // a later tick must find it exactly zero before the prize is paid.
        if (rolling)
        {
            if (_roll)
            {
                if (rollerCircle.angularVelocity == 0)
                {
                    StopRolling();
                }
            }
            else
            {
                if (rollerCircle.angularVelocity < 100 && rollerCircle.angularVelocity > -100)
                {
                    _roll = true;
                }
            }
        }
    }

    protected override bool TryClose()
    {
        // The window can't be closed while the wheel is spinning.
        return !rolling;
    }

    void StopRolling()
    {
        rolling = false;
        _roll = false;
        rollerCircle.angularVelocity = 0; 
        ReFillPrizes(false);
    }

    protected override void Awake()
    {
        base.Awake();
        hinge = roll.GetComponent<HingeJoint2D>();
        rollSpeed = hinge.motor.motorSpeed;
        ReGenPoints();
    }

    public override void OnOpen()
    {
        // Listeners are added on each open and OnClose removes them all, so reopening doesn't
        // stack them.
        closeButton.onClick.AddListener(() => Close());
        rollButton.onClick.AddListener(doRoll);
        rollButton2.onClick.AddListener(doRoll);
        hinge.useMotor = false;
        rolling = false;
        ReFillPrizes();
    }

    /// <summary>
    /// Puts prizes in the sectors: new ones in all of them when change is set (on open); otherwise
    /// the prize of the sector where the wheel stopped is paid and a new one takes its place.
    /// </summary>
    void ReFillPrizes(bool change = true)
    {
        var won = UIRouletteSector.LastCollided;
        if (!change && won != null && won.myItem != null)
        {
            Mimenia.SDK.Player.Current.Items.AddItem(won.myItem, won.gameObject, Mimenia.SDK.Plugins.StatisticTag.VIRTUALWINS, ProcessMethod.Final);
            won.myItem = null;
        }
        // Before the databases load there is nothing to win.
        var prizes = ItemDatabase.instance == null ? new System.Collections.Generic.List<ItemData>()
            : ItemDatabase.instance.entries.ConvertAll(e => e as ItemData).FindAll(d => d != null && d.BasicPrice > 0);
        foreach (var sector in roll.GetComponentsInChildren<UIRouletteSector>(true))
        {
            // After a spin, sectors that still hold a prize keep it; with no prizes at all, every
            // sector is left as it is.
            if (!change && sector.myItem != null || prizes.Count == 0)
                continue;
            var prize = prizes[Random.Range(0, prizes.Count)];
            // Integer division: with prizeValue 100, a price of 30 gives 3 items, and a price of
            // 250 gives 0, raised to 1.
            sector.myItem = new Item(prize.id, Mathf.Max(1, prizeValue / prize.BasicPrice));
            sector.icon.sprite = prize.icon;
            sector.text.text = sector.myItem.Count.ToString();
        }
    }

    public override void OnClose()
    {
        closeButton.onClick.RemoveAllListeners();
        rollButton.onClick.RemoveAllListeners();
        rollButton2.onClick.RemoveAllListeners();
    }

    public void LoadData()
    {
        Open();
    }

    /// <summary>
    /// Spins the wheel, a little faster or slower each time, unless it is spinning.
    /// </summary>
    void doRoll()
    {
        if (rolling)
            return;
        // A new motor keeps the old maximum torque with a speed 0.75 to 1.25 times the stored one.
        hinge.motor = new JointMotor2D { motorSpeed = rollSpeed * Random.Range(0.75f, 1.25f), maxMotorTorque = hinge.motor.maxMotorTorque };
        StartCoroutine(roller());
    }

    IEnumerator roller()
    {
        // StartCoroutine runs this up to the first yield at once, so rolling is already true when
        // doRoll returns.
        rolling = true;
        hinge.useMotor = true;
        yield return new WaitForSeconds(1);
        hinge.useMotor = false;
    }

    /// <summary>
    /// Shared by every instance; starts true and stays so until OnOpen clears it.
    /// </summary>
    public static bool rolling = true;

    /// <summary>
    /// Set once the spin has slowed below 100, arming the stop at zero.
    /// </summary>
    bool _roll;

     
    /// <summary>
    /// Opens the roulette window held by GUIManager.
    /// </summary>
    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIRoulette>().LoadData();
    }
}
