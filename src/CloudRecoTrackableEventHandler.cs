/*
 * Reads a gift description saved in PlayerPrefs, turns it into an animation trigger, a voice clip
 * choice and gift media downloads, and then plays an animated model on a Vuforia cloud-recognised
 * target. Awake copies materials and the model prefab out of a shared AssetBundle. Start registers
 * for tracking events and parses the JSON into giftData, which every later step reads. Each
 * detection runs GetModel, which builds the model and props the first time, and then restarts the
 * animators. Each frame, Update drives particles, prop clips, a shared material fade, the voice
 * button texture and music, all gated by isAnimation. Touches toggle the animators or the voice
 * clip, and losing the target hides everything and restarts cloud recognition.
 */
using System.Collections;
using System.Collections.Generic;
using Vuforia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using System.IO;
/// <summary>
/// Vuforia calls OnTrackableStateChanged on this component only after Start has registered it with
/// the TrackableBehaviour on the same GameObject.
/// </summary>
public class CloudRecoTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES
    /// <summary>
    /// Taken from this GameObject in Start and used for the handler registration and for the target
    /// name in the found and lost log lines.
    /// </summary>
    private TrackableBehaviour mTrackableBehaviour;

    /// <summary>
    /// 场景ID
    /// </summary>
    private int _sceneId;
    /// <summary>
    /// 动画名
    /// </summary>
    private string _motionName;

    /// <summary>
    /// 目标1
    /// </summary>
    public GameObject Modelobj;
    /// <summary>
    /// 目标预制体
    /// </summary>
    public GameObject ModelobjPrefab;
    /// <summary>
    /// 墨书
    /// </summary>
    public GameObject MoshuModelobj;
    /// <summary>
    /// 墨书预制体
    /// </summary>
    public GameObject GirlMoshuobjPrefab;
    /// <summary>
    /// Of each Girl and Cat prefab pair, GetModel uses the Girl one when giftData "modelType" is
    /// "0" and the Cat one for any other value.
    /// </summary>
    public GameObject CatMoshuobjPrefab;
    /// <summary>
    /// 道具
    /// </summary>
    public GameObject Daoju;
    /// <summary>
    /// 喝酒
    /// </summary>
    public GameObject Drinkobj;
    /// <summary>
    /// 喝酒预制体
    /// </summary>
    public GameObject GirlDrinkobjPrefab;
    public GameObject CatDrinkobjPrefab;
    /// <summary>
    /// 生日
    /// </summary>
    public GameObject Birthobj;
    /// <summary>
    /// 生日预制体
    /// </summary>
    public GameObject CatBirthobjPrefab;
    public GameObject GirlBirthobjPrefab;
    /// <summary>
    /// 身体材质
    /// </summary>
    public Material bodyMaterial;
    /// <summary>
    /// 衣服材质
    /// </summary>
    public Material clothMaterial;
    /// <summary>
    /// 礼盒材质
    /// </summary>
    public Material boxMaterial;
    /// <summary>
    /// 蜡烛材质
    /// </summary>
    public Material bataiMaterial;
    /// <summary>
    /// 蛋糕材质
    /// </summary>
    public Material cake_01Material;
    /// <summary>
    /// 蛋糕材质
    /// </summary>
    public Material cake_02Material;
    /// <summary>
    /// 蛋糕材质
    /// </summary>
    public Material cake_03Material;
    /// <summary>
    /// 椅子材质
    /// </summary>
    public Material chair_01Material;
    /// <summary>
    /// 椅子材质
    /// </summary>
    public Material chair_02Material;
    /// <summary>
    /// 猫材质
    /// </summary>
    public Material catMaterial;
    /// <summary>
    /// 眼睛材质
    /// </summary>
    public Material catEyeMaterial;
    /// <summary>
    /// 卡片材质
    /// </summary>
    public Material CardMaterial;

    /// <summary>
    /// 语音按钮材质
    /// </summary>
    public Material VoiceBtnMat;
    /// <summary>
    ///语音按钮材质纹理
    /// </summary>
    public Texture2D[] VoiceBtnTexs;
    /// <summary>
    /// 语音按钮材质纹理
    /// </summary>
    public Texture2D VoiceBtnDefTex;


    /// <summary>
    /// 视频礼品
    /// </summary>
    public GameObject VideoGiftObj;
    /// <summary>
    /// 视频预制体
    /// </summary>
    public GameObject VideoObjPrefab;
    /// <summary>
    /// 照相礼品
    /// </summary>
    public GameObject PhotoGiftObj;



    /// <summary>
    /// 目标人物
    /// </summary>
    public GameObject TargetCat;
    public GameObject TargetGirl;
    /// <summary>
    /// 接收人物语音
    /// </summary>
    public AudioClip[] AnimaAudios;
    /// <summary>
    /// 临时缓存人物语音
    /// </summary>
    public AudioClip tempAudio;
    /// <summary>
    /// 接收猫猫人物语音
    /// </summary>
    public AudioClip[] AnimaAudiosMao;
    /// <summary>
    /// 临时缓存猫猫人物语音
    /// </summary>
    public AudioClip tempAudioMao;
    /// <summary>
    /// 猫猫
    /// </summary>
    public GameObject MaoHuziObj;

    /// <summary>
    /// 回收
    /// </summary>
    public GameObject huishouObj;
    /// <summary>
    /// 流动的线条
    /// </summary>
    public GameObject LiudongxiantiaoObj;
    /// <summary>
    /// 视频材质
    /// </summary>
    public Material VideoMaterial;


    /// <summary>
    /// 画板
    /// </summary>
    public GameObject Huabanobj;
    /// <summary>
    /// 猫猫画板预制体
    /// </summary>
    public GameObject CatHuabanPrefab;
    /// <summary>
    /// 美女画板预制体
    /// </summary>
    public GameObject GirlHuabanPrefab;

    /// <summary>
    /// 爱心
    /// </summary>
    public GameObject Aixinobj;
    /// <summary>
    /// 爱心预制体
    /// </summary>
    public GameObject CatAixinPrefab;
    public GameObject GirlAixinPrefab;
    /// <summary>
    /// 墨书卡片
    /// </summary>
    public GameObject MoshuCardObj;
    /// <summary>
    /// 墨书卡片预制体
    /// </summary>
    public GameObject MoshuCardObjPrefab;

    /// <summary>
    /// 手部
    /// </summary>
    public GameObject HandObj;
    /// <summary>
    /// 头部
    /// </summary>
    public GameObject MouseObj;

    /// <summary>
    /// 动画组件
    /// </summary>
    private Animator[] animatorComponents;
    /// <summary>
    /// 是否动画播放
    /// </summary>
    public bool isAnimation = false;
    /// <summary>
    /// 粒子组件
    /// </summary>
    public ParticleSystem[] particleSystemComponents;



    /// <summary>
    /// AB包对象
    /// </summary>
    private AssetBundle abScaner;

    /// <summary>
    /// PlayerPref解析对象
    /// </summary>
    private IDictionary data;
    /// <summary>
    /// PlayerPref解析对象
    /// </summary>
    private IDictionary giftData;


    /// <summary>
    /// 图片纹理
    /// </summary>
    public Texture2D PhotoTexture;
    /// <summary>
    /// 图片材质球
    /// </summary>
    public Material PhotoMaterial;

    /// <summary>
    /// 声音对象
    /// </summary>
    public AudioClip VoiceAudioClip;








    //解析JSON中接收对象
    private string PersonName;//接收人名字
    /// <summary>
    /// The text fields are filled by GetGift, and GetModel copies them again onto the text meshes
    /// it finds in the model.
    /// </summary>
    private string Words;//接收人留言
    /// <summary>
    /// Built by GetFullPath and handed to GetVideo on the first detection of a video gift.
    /// </summary>
    private string VideoPath;//视频路径
    private string PhotoPath;//图片路径
    private string VoicePath;//声音路径
    /// <summary>
    /// Set to true when "videoPath" is empty. It decides which gift object GetModel keeps and which
    /// one Update rotates during the fade.
    /// </summary>
    private bool isPhotoGift;//是否是照相礼品
    //视频相关
    private bool mHasBeenFound = false;
    /// <summary>
    /// Counts frame time from the last loss of tracking. Update pauses the video once this passes
    /// one second.
    /// </summary>
    private float mSecondsSinceLost;
    /// <summary>
    /// Set by OnTrackingLost and cleared by OnTrackingFound or by the video pause, so a
    /// re-detection within one second keeps the video playing.
    /// </summary>
    private bool mLostTracking = false;
    /// <summary>
    /// Used only as the file name in DownLoadVideo.
    /// </summary>
    string videoNameStr;
    private bool isWait;



    /// <summary>
    /// 动画叠加播放时间
    /// </summary>
    public float valuTime;
    /// <summary>
    /// 文本
    /// </summary>
    public TextMesh PersonTextMesh;
    public TextMesh WordsTextMesh;



    /// <summary>
    /// Frame state for DrawAnimation: time counts up to 1 / fps seconds, so with fps at 1 the voice
    /// button shows a new texture each second.
    /// </summary>
    private float time;
    private float fps = 1;
    private int nowFrame = 0;
    private int defaultSceneId;

    #endregion PRIVATE_MEMBER_VARIABLES

    #region UNITY_MONOBEHAVIOUR_METHODS

    /// <summary>
    /// LoadUI runs in Awake so the materials and ModelobjPrefab are loaded before any tracking
    /// event can reach GetModel.
    /// </summary>
    void Awake()
    {
     

        // The inspector values of these Material and prefab fields are replaced by the bundle
        // assets.
        LoadUI();


    }

    // Use this for initialization
    void Start()
    {
        //获取Trackable组件
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        //如果组件存在注册事件
        if (mTrackableBehaviour)
        {
            // Without this registration no tracking callbacks arrive, and no model is ever built.
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        // GetAnimaStatus fills giftData, and GetGift reads it, so the two calls must stay in this
        // order.
        GetAnimaStatus();
        GetGift();
    }



    // Update is called once per frame 
    void Update()
    {
        // Taps are handled before isAnimation is read. A tap that pauses the animators therefore
        // takes the paused branch in the same frame.
        MobileOnClick();

        // Set to true in OnTrackingFound or by a tap that resumes the animators. It is cleared by
        // tracking loss, by a pausing tap, or when the fade reaches 2.
        if (isAnimation == true)
        {
            // The animator list is the one gathered in OnTrackingFound, which covers active
            // animators only.
            foreach (Animator animator in animatorComponents)
            {
                print(animator.GetCurrentAnimatorStateInfo(0).IsName("Kiss"));

                //如果动画不是默认的动画，UI是打开状态
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("Defualt") == false)
                {
                    // The state names "Defualt" and "finel" are matched exactly as written, so the
                    // animator controller states must keep these spellings. Any other state counts
                    // as the middle of the performance.
                    if (animator.GetCurrentAnimatorStateInfo(0).IsName("finel")== false)
                    {
                        //播放粒子和动画效果
                        foreach (var particle in particleSystemComponents)
                        {
                            


                            print("yaayyayay~~~~~~~~~~~~~~~");
                            // Only stopped or paused systems get Play, so running effects are left
                            // alone each frame.
                            if (particle.isPlaying == false)
                            {
                                particle.Play();
                            }
                        }
                        // Only the first Animation under Daoju is used, and only the first of the
                        // clips "moshu", "drink" and "birthday" it holds gets its speed set back
                        // to 1. The paused branch below sets that same clip to 0.
                        if (Daoju.GetComponentInChildren<Animation>() != null)
                        {
                            if (Daoju.GetComponentInChildren<Animation>().GetClip("moshu") != null)
                            {
                                Daoju.GetComponentInChildren<Animation>()["moshu"].speed = 1;
                            }
                            else if (Daoju.GetComponentInChildren<Animation>().GetClip("drink") != null)
                            {
                                Daoju.GetComponentInChildren<Animation>()["drink"].speed = 1;
                            }
                            else if (Daoju.GetComponentInChildren<Animation>().GetClip("birthday") != null)
                            {
                                Daoju.GetComponentInChildren<Animation>()["birthday"].speed = 1;
                            }
                            Daoju.GetComponentInChildren<Animation>().Play();
                        }

                        // The Liudongxiantiao object is hidden for as long as a middle state
                        // plays.
                        LiudongxiantiaoObj.SetActive(false);
                    }
                }

                // The "finel" state runs a fade driven by valuTime, which is never reset in this
                // class.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName("finel") == true)
                {
                    //切换动画时，字也变更时，显示字体
                    print("oh~~~~~~");
                    huishouObj.SetActive(true);
                    // Grows by 0.6 per second of frame time, so it reaches 1 after about 1.67 s
                    // and 2 after about 3.33 s.
                    valuTime += Time.deltaTime * 0.6f;

                    if (valuTime <= 1)
                    {

                        // The same shader float is written to the twelve loaded materials. These
                        // are shared assets, so every renderer that uses them changes together.
                        bodyMaterial.SetFloat("_node_5719", valuTime);
                        clothMaterial.SetFloat("_node_5719", valuTime);
                        boxMaterial.SetFloat("_node_5719", valuTime);
                        bataiMaterial.SetFloat("_node_5719", valuTime);
                        cake_01Material.SetFloat("_node_5719", valuTime);
                        cake_02Material.SetFloat("_node_5719", valuTime);
                        cake_03Material.SetFloat("_node_5719", valuTime);
                        chair_01Material.SetFloat("_node_5719", valuTime);
                        chair_02Material.SetFloat("_node_5719", valuTime);
                        catMaterial.SetFloat("_node_5719", valuTime);
                        catEyeMaterial.SetFloat("_node_5719", valuTime);
                        CardMaterial.SetFloat("_node_5719", valuTime);
                        if (isPhotoGift == true)
                        {
                            // Yaw runs from 180 down to 0 as valuTime goes from 0 to 1. For
                            // example, at 0.5 it is 90. The video version keeps the -90 X tilt
                            // that GetVideo gave it.
                            PhotoGiftObj.transform.localRotation = Quaternion.Euler(0, 180 - 180 * valuTime, 0);
                        }
                        else
                        {
                            VideoGiftObj.transform.localRotation = Quaternion.Euler(-90, 180 - 180 * valuTime, 0);
                        }
                    }
                    else
                    {
                        // Once valuTime passes 1, the character colliders are turned off so taps
                        // can no longer hit them, and the MaoHuziObj object is hidden.
                        TargetGirl.GetComponent<Collider>().enabled = false;
                        TargetCat.GetComponent<Collider>().enabled = false;
                        MaoHuziObj.SetActive(false);
                        // At 2 the whole animation branch switches off, which also lets the paused
                        // branch below pause the music.
                        if (valuTime >= 2)
                        {
                            isAnimation = false;
                            huishouObj.SetActive(false);
                        }
                    }
                    // The words text and the InputWords.startTyping flag are set on every frame
                    // spent in "finel". The "Defualt" state hides the text.
                    WordsTextMesh.gameObject.SetActive(true);
                    InputWords.startTyping = true;
                }
                else if (animator.GetCurrentAnimatorStateInfo(0).IsName("Defualt") == true)
                {
                    WordsTextMesh.gameObject.SetActive(false);
                }

            }
            // PhotoGift exists only for photo gifts, because GetModel destroys it when the gift is
            // a video.
            if(GameObject.Find("PhotoGift")!=null)
            {
                if (GameObject.Find("PhotoGift").GetComponent<AudioSource>().isPlaying == true)
                {
                    // While the voice clip plays, the button cycles through VoiceBtnTexs.
                    // Otherwise it shows the default texture.
                    DrawAnimation(VoiceBtnTexs);
                }
                else
                {
                    VoiceBtnMat.mainTexture = VoiceBtnDefTex;
                }
            }
            // The music is restarted whenever it stops while the animation is on, so it loops for
            // the length of the performance.
            if (GameObject.Find("Mus").GetComponent<AudioSource>().isPlaying == false)
            {
                
                GameObject.Find("Mus").GetComponent<AudioSource>().Play();

            }
        }
        else if (isAnimation == false)
        {
            if (GameObject.Find("Mus") != null)
            {
                if (GameObject.Find("Mus").GetComponent<AudioSource>().isPlaying == true)
                {
                    GameObject.Find("Mus").GetComponent<AudioSource>().Pause();

                }
            }

            // Freezes the prop clip chosen by the same moshu, drink, birthday order used above, so
            // a resume continues from the same frame.
            if (Daoju != null)
            {
                if (Daoju.GetComponentInChildren<Animation>() != null)
                {
                    if (Daoju.GetComponentInChildren<Animation>().GetClip("moshu") != null)
                    {
                        Daoju.GetComponentInChildren<Animation>()["moshu"].speed = 0;
                    }
                    else if (Daoju.GetComponentInChildren<Animation>().GetClip("drink") != null)
                    {
                        Daoju.GetComponentInChildren<Animation>()["drink"].speed = 0;
                    }
                    else if (Daoju.GetComponentInChildren<Animation>().GetClip("birthday") != null)
                    {
                        Daoju.GetComponentInChildren<Animation>()["birthday"].speed = 0;
                    }
                }
            }

            //关闭卡片上的粒子
            if (MoshuCardObj != null)
            {
                // Card particles are found on each frame again, because the card exists only for
                // the "isMoshu" scene.
                foreach (ParticleSystem particle in MoshuCardObj.GetComponentsInChildren<ParticleSystem>())
                {
                    particle.Pause();
                }
            }
        }


        //视频事件
        if (mHasBeenFound && mLostTracking)
        {

            if (mSecondsSinceLost > 1.0f)
            {
                // 暂停视频
                VideoPlaybackBehaviour videoPlaybackBehaviour = GetComponentInChildren<VideoPlaybackBehaviour>();
                if (videoPlaybackBehaviour != null && videoPlaybackBehaviour.CurrentState == VideoPlayerHelper.MediaState.PLAYING)
                {
                    videoPlaybackBehaviour.VideoPlayer.Pause();
                }
                mLostTracking = false;

            }
            // The time is added after the check, so the pause lands on the first frame after the
            // total passes 1.0.
            mSecondsSinceLost += Time.deltaTime;
        }

    }


    /// <summary>
    /// Started only when the drink prop is built. After 6 s it moves the "beizi" object under the
    /// "Bip001 R Hand" bone, so it follows that bone from then on.
    /// </summary>
    IEnumerator WaitSeconds()
    {


        yield return new WaitForSeconds(6);
        print("))))))))))))))))))))))))))))");
        GameObject.Find("beizi").transform.SetParent(GameObject.Find("Bip001 R Hand").transform);

    }
    #endregion UNITY_MONOBEHAVIOUR_METHODS

    /// <summary>
    /// Reads the AssetBundle held in the static LoadAssetBundleScanerScene.abScaner. A missing
    /// asset or a wrong type comes back as null through the "as" cast.
    /// </summary>
    void LoadUI()
    {
        abScaner = LoadAssetBundleScanerScene.abScaner;
        bodyMaterial = abScaner.LoadAsset("body.mat") as Material;
        clothMaterial = abScaner.LoadAsset("cloths.mat") as Material;
        boxMaterial = abScaner.LoadAsset("box.mat") as Material;
        bataiMaterial = abScaner.LoadAsset("batai.mat") as Material;
        cake_01Material = abScaner.LoadAsset("cake_01.mat") as Material;
        cake_02Material = abScaner.LoadAsset("cake_02.mat") as Material;
        cake_03Material = abScaner.LoadAsset("cake_03.mat") as Material;
        chair_01Material = abScaner.LoadAsset("chair_01.mat") as Material;
        chair_02Material = abScaner.LoadAsset("chair_02.mat") as Material;
        catMaterial = abScaner.LoadAsset("CatBody.mat") as Material;
        catEyeMaterial= abScaner.LoadAsset("eyes.mat") as Material;
        CardMaterial = abScaner.LoadAsset("Card.mat") as Material;

        ModelobjPrefab = abScaner.LoadAsset("TargetObj.prefab") as GameObject;
        
        // Unload(false) frees the bundle but keeps the assets loaded above, so these fields stay
        // usable.
        abScaner.Unload(false);
    }
    /// <summary>
    /// MiniJSON yields nested dictionaries, and the gift fields are read from the object under the
    /// "data" key.
    /// </summary>
    void GetData(string response)
    {
        // A response that fails to parse leaves data null, and giftData keeps any earlier value.
        data = (IDictionary)MiniJSON.Json.Deserialize(response);
        if (data != null)
        {
            giftData = (IDictionary)data["data"];
            print(giftData["sceneId"].ToString());
        }
    }


    /// <summary>
    /// 获取场景ID
    /// </summary>
    public void GetAnimaStatus()
    {
        // Scene selection comes from the JSON saved in PlayerPrefs under "responsePW"; its "data"
        // object must hold "sceneId", or giftData stays null and the parse below throws.
        GetData(PlayerPrefs.GetString("responsePW"));
        // The value is parsed from its ToString, so a JSON number or a numeric string both work.
        // For example, 6 selects AnimaAudios[6], AnimaAudiosMao[6] and "isBirth".
        _sceneId = int.Parse(giftData["sceneId"].ToString());
       
        // Both audio arrays need at least sceneId + 1 entries.
        tempAudio = AnimaAudios[_sceneId];
        tempAudioMao = AnimaAudiosMao[_sceneId];
        // Ids 0 and 1 share "isQiaqia". An id outside 0 to 10 leaves _motionName unchanged, so no
        // prop branch in GetModel matches.
        switch (_sceneId)
        {
            case 0:
                _motionName = "isQiaqia";
                break;
            case 1:
                _motionName = "isQiaqia";
                break;
            case 2:
                _motionName = "isMoshu";
                break;
            case 3:
                _motionName = "isGay";
                break;
            case 4:
                _motionName = "isDrink";
                break;
            case 5:
                _motionName = "isRobotdance";
                break;
            case 6:
                _motionName = "isBirth";
                break;
            case 7:
                _motionName = "isDance";
                break;
            case 8:
                _motionName = "isApolozie";
                break;
            case 9:
                _motionName = "isMiss";
                break;
            case 10:
                _motionName = "isGanxie";
                break;


        }
        print(_sceneId + "sceneId" + _motionName + "_motionName");
    }
    /// <summary>
    /// 获取礼品数据
    /// </summary>
    void GetGift()
    {


        // Needs the keys "toName", "toMessage", "videoPath", "imagePath" and, for photo gifts,
        // "voicePath" in giftData.
        PersonName = giftData["toName"].ToString();
        Words = giftData["toMessage"].ToString();
        // These are the inspector text meshes. GetModel later rebinds both fields to the meshes
        // inside the built model and sets the text again.
        PersonTextMesh.text = PersonName;
        WordsTextMesh.text = Words;


        print("0000000000000000" + giftData["videoPath"].ToString());
        // An empty "videoPath" means a photo gift. The image and voice downloads then run as two
        // coroutines at the same time.
        if (giftData["videoPath"].ToString() == string.Empty)
        {
            isPhotoGift = true;
            PhotoPath = giftData["imagePath"].ToString();
            VoicePath = giftData["voicePath"].ToString();     
            PhotoPath = GetFullPath(PhotoPath);
            VoicePath = GetFullPath(VoicePath);
            print(PhotoPath);
            StartCoroutine(GetPhoto(PhotoPath));
            StartCoroutine(GetVoice(VoicePath));

        }
        else
        {
            // A video gift downloads only the preview image now. VideoPath is used later, when
            // GetModel calls GetVideo.
            isPhotoGift = false;
            PhotoPath = giftData["imagePath"].ToString();
            PhotoPath = GetFullPath(PhotoPath);
            StartCoroutine(GetVideoImage(PhotoPath));
            VideoPath = giftData["videoPath"].ToString();
            VideoPath = GetFullPath(VideoPath);
           
        }
        print("PersonName:" + PersonName + "&Words:" + Words + "PhotoPath:" + PhotoPath + "VoicePath:" + VoicePath + "VideoPath" + VideoPath);
    }
    /// <summary>
    /// 获取全路径
    /// </summary>
    /// <param name="_path"></param>
    /// <returns></returns>
    string GetFullPath(string _path)
    {

        // Split cuts at every '~', so text after a second '~' is dropped. For example, "a~/b~c"
        // keeps only "/b".
        string[] pathParts = _path.Split('~');
        print(pathParts[1]);
        // Only the part after the first '~' is kept and appended to the server root. For example,
        // "x~/gift/a.jpg" becomes ".../gift/a.jpg". A path with no '~' throws on pathParts[1].
        _path = @"http://gift-server.example" + pathParts[1];

        print(_path);
        return _path;

    }
    /// <summary>
    /// 获取图片
    /// </summary>
    /// <param name="_photoPath"></param>
    /// <returns></returns>
    IEnumerator GetPhoto(string _photoPath)
    {

        // Polls once per frame and stops waiting after about 10 s of frame time. The texture is
        // then read from the request as it stands.
        float elapsedTime = 0.0f;
        WWW www = new WWW(_photoPath);

        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > 10.0f) break;
            yield return null;
        }
        PhotoTexture = www.texture;
        // PhotoMaterial is a shared material, so the downloaded image appears on every renderer
        // that uses it.
        PhotoMaterial.mainTexture = PhotoTexture;
    }
    IEnumerator GetVideoImage(string _photoPath)
    {

        float elapsedTime = 0.0f;
        WWW www = new WWW(_photoPath);

        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > 10.0f) break;
            yield return null;
        }
        // Puts the video preview image on VideoMaterial after the same 10 s polling limit.
        VideoMaterial.mainTexture = www.texture;
    }
    IEnumerator GetVoice(string _voicePath)
    {

        float elapsedTime = 0.0f;
        WWW www = new WWW(_voicePath);

        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > 10.0f) break;
            yield return null;
        }
        // VoiceAudioClip is copied onto PhotoGift's AudioSource when GetModel first builds the
        // model, and here when the download ends after that detection.
        VoiceAudioClip = www.audioClip;
        // PhotoGiftObj stays null until GetModel runs for a photo gift, so an early download only
        // stores the clip.
        if (PhotoGiftObj != null)
        {
            PhotoGiftObj.GetComponent<AudioSource>().clip = VoiceAudioClip;
        }
    }
    /// <summary>
    /// 获取视频路径
    /// </summary>
    /// <param name="myPath"></param>
    void GetVideo(string myPath)
    {
        // The path is written onto the prefab itself before cloning, so the new instance carries
        // it.
        VideoObjPrefab.GetComponent<VideoPlaybackBehaviour>().m_path = myPath;
        // Every existing VideoPlaybackBehaviour object is destroyed. Destroy takes effect at the
        // end of the frame, and the clone made after this search is not in the list.
        VideoPlaybackBehaviour[] foundObjects = (VideoPlaybackBehaviour[])FindObjectsOfType(typeof(VideoPlaybackBehaviour));
        foreach(VideoPlaybackBehaviour foundObject in foundObjects)
        {
            Destroy(foundObject.gameObject);
        }
        VideoGiftObj = Instantiate(VideoObjPrefab);
        // Parented under the model with the same -90, 180 rotation that the Update fade turns
        // towards -90, 0.
        VideoGiftObj.transform.SetParent(Modelobj.transform);
        VideoGiftObj.transform.localPosition = new Vector3(0, 0.3f, 0);
        VideoGiftObj.transform.localRotation = Quaternion.Euler(-90, 180, 0);
        // Copies the prefab scale back, because SetParent keeps the world transform and would
        // otherwise change the local scale.
        VideoGiftObj.transform.localScale = VideoObjPrefab.transform.localScale;
    }

    IEnumerator DownLoadVideo(string url)
    {
        float elapsedTime = 0.0f;
        // Waits at most about 10 s of frame time, then writes whatever bytes the request holds
        // under Application.persistentDataPath.
        WWW www = new WWW(url);
        print(@"http://gift-server.example" + giftData["videoPath"].ToString());
        while (!www.isDone)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > 10.0f) break;
            yield return null;
        }
        // The file name comes from videoNameStr, which nothing shown ever sets, and the stream is
        // closed without a using block, so a throwing Write leaves the file open.
        Stream outStream = File.Create(Application.persistentDataPath + "/" + videoNameStr);
        byte[] fileBytes = www.bytes;
        outStream.Write(fileBytes, 0, fileBytes.Length);
        outStream.Close();
        print(Application.persistentDataPath + "/" + videoNameStr);
    }

    /// <summary>
    /// Only a single touch in its Began phase counts, and touches over selected UI are ignored. The
    /// ray then goes from the main camera into the scene colliders.
    /// </summary>
    void MobileOnClick()
    {

        //手机点击事件
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    Debug.Log("Hit UI, Ignore Touch");
                }
                else
                {

                    Debug.Log("Handle Touch");
                    var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        Debug.Log(hit.transform.name);
                        if (hit.transform.name != null)
                        {
                            // "VoiceBtn" toggles the photo gift's voice clip between Play and
                            // Stop.
                            if (hit.transform.name == "VoiceBtn")
                            {
                                if (GameObject.Find("PhotoGift").GetComponent<AudioSource>().isPlaying == false)
                                {
                                    GameObject.Find("PhotoGift").GetComponent<AudioSource>().Play();
                                }
                                else
                                {
                                    GameObject.Find("PhotoGift").GetComponent<AudioSource>().Stop();
                                }
                            }
                            else
                            {
                                // Any other hit flips each animator's speed between 0 and 1 on its
                                // own. isAnimation ends up matching the last animator in the list.
                                foreach (Animator animator in animatorComponents)
                                {
                                    if (animator.speed != 0)
                                    {
                                        animator.speed = 0;
                                        isAnimation = false;
                                    }
                                    else
                                    {
                                        animator.speed = 1;
                                        isAnimation = true;
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Reports a UI hit only when the pointer is over UI and something is selected. A touch over UI
    /// with nothing selected still goes through to the raycast.
    /// </summary>
    private bool IsPointerOverGameObject(int fingerId)
    {
        EventSystem eventSystem = EventSystem.current;
        return (eventSystem.IsPointerOverGameObject(fingerId) &&
                eventSystem.currentSelectedGameObject != null);
    }

    /// <summary>
    /// 绘制语音按钮动画
    /// </summary>
    void DrawAnimation(Texture2D[] tex)
    {
        // Counts frame time and moves one texture forward every 1 / fps seconds, wrapping at the
        // array end. For example, four textures show 0, 1, 2, 3, 0 and so on. Resetting time to 0
        // drops the leftover fraction.
        time += Time.deltaTime;
        if (time >= 1 / fps)
        {
            nowFrame += 1;
            time = 0;
            if (nowFrame >= tex.Length)
            {
                nowFrame = 0;
            }
        }
        VoiceBtnMat.mainTexture = tex[nowFrame];
    }

    #region PRIVATE_METHODS
    /// <summary>
    /// 触发事件监听
    /// </summary>
    /// <param name="previousStatus">一个是Status代表上次状态</param>
    /// <param name="newStatus">一个是Status代表新的状态</param>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {


        // DETECTED, TRACKED and EXTENDED_TRACKED count as found, and every other status is handled
        // as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();

        }
        else
        {
            OnTrackingLost();
        }
    }
    /// <summary>
    /// trackingFound
    /// </summary>
    private void OnTrackingFound()
    {
        // Clearing mLostTracking stops the Update countdown that would pause the video.
        mHasBeenFound = true;
        mLostTracking = false;
        // GetModel runs first so the objects it instantiates are included in the renderer,
        // collider, animator and particle lists gathered below.
        GetModel();
        // Hides the scanner title text while a target is shown. OnTrackingLost turns it back on.
        GameObject.FindObjectOfType<ScanerUIManagement>().titleText.enabled = false;
        // Enable rendering:
       
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        //播放动画
        animatorComponents = GetComponentsInChildren<Animator>();

        foreach (Animator importedAnimator in animatorComponents)
        {
            if (importedAnimator.speed != 1)
            {
                // Speed is set back to 1 because tracking loss or a tap may have left it at 0.
                importedAnimator.speed = 1;
            }
            isAnimation = true;
            // The scene trigger fires again on every detection, so each re-detection replays the
            // motion.
            importedAnimator.SetTrigger(_motionName);
            print(importedAnimator.name);

        }

        // Enable components
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

        //获取粒子效果

        particleSystemComponents = GetComponentsInChildren<ParticleSystem>(true);

        // Cloud recognition is stopped while a target is shown. OnTrackingLost starts it again.
        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null)
            objectTracker.TargetFinder.Stop();
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
    }
    /// <summary>
    /// 模型消失
    /// </summary>
    private void OnTrackingLost()
    {
        // These local arrays shadow the fields, so the field animatorComponents keeps the list
        // from the last detection for Update and the tap handling.
        GameObject.FindObjectOfType<ScanerUIManagement>().titleText.enabled = true;
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        Animator[] animatorComponents = GetComponentsInChildren<Animator>(true);
        ParticleSystem[] particleSystemComponents = GetComponentsInChildren<ParticleSystem>(true);
        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        // Disable Animators:
        foreach (Animator importedAnimator in animatorComponents)
        {
            if (importedAnimator.speed != 0)
            {
                importedAnimator.speed = 0;
                // isAnimation is cleared only when at least one animator was still running.
                isAnimation = false;
            }

        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {

            component.enabled = false;
        }

        // Disable ParticleSystem:
        foreach (ParticleSystem importedParticleSystem in particleSystemComponents)
        {

            importedParticleSystem.Pause();
        }
        // The view switch image is shown by GetModel on detection and hidden here.
        if (GameObject.Find("ViewSwitchRawImage") != null)
        {
            GameObject.Find("ViewSwitchRawImage").GetComponent<RawImage>().enabled = false;
        }
        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null)
        {

            // 轮询找到Trackable后清除数据集，并且继续扫描
            objectTracker.TargetFinder.ClearTrackables(false);
            objectTracker.TargetFinder.StartRecognition();
        }
        //视频
        mLostTracking = true;
        // Starts the one-second countdown that Update uses before it pauses the video.
        mSecondsSinceLost = 0.0f;

        //释放声音
        if(GameObject.Find("PhotoGift") != null)
        {
            // Stops the photo gift's voice so it does not go on playing with the model hidden.
            GameObject.Find("PhotoGift").GetComponent<AudioSource>().Stop();
        }
        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
    }

    /// <summary>
    /// 获取模型
    /// </summary>
    void GetModel()
    {
        // Runs on every detection. The model and its scene objects are built only once, and later
        // calls only re-apply visibility and add any missing props.
        GameObject.Find("ViewSwitchRawImage").GetComponent<RawImage>().enabled = true;
        if (Modelobj == null)
        {
            // Placed at the target's position, turned 180 degrees about Y, and parented to this
            // trackable so it follows the target.
            Modelobj = Instantiate(ModelobjPrefab, transform.position, Quaternion.Euler(0, 180, 0)) as GameObject;
            Modelobj.transform.SetParent(transform);
            Modelobj.transform.localScale = new Vector3(1, 1, 1);

            // Scene objects are found by name while still active. They are cached in fields
            // because GameObject.Find cannot locate the character that gets deactivated below.
            if(TargetCat==null|| TargetGirl == null)
            {
                TargetCat = GameObject.Find("newcat@stand");
                TargetGirl = GameObject.Find("showgirl_stand");
                Daoju = GameObject.Find("daoju");

                MaoHuziObj = GameObject.Find("alpha");
                // modelType "0" gives the music source the girl clip tempAudio. Any other value
                // gives it the cat clip tempAudioMao.
                if(giftData["modelType"].ToString()=="0")
                {
                    GameObject.Find("Mus").GetComponent<AudioSource>().clip = tempAudio;
                }
                else
                {
                    GameObject.Find("Mus").GetComponent<AudioSource>().clip = tempAudioMao;
                }
               
            }



            print(isPhotoGift);
            // For a photo gift, the model's PhotoGift keeps its voice clip, which may still be
            // null until GetVoice finishes, and any video object is removed.
            if (isPhotoGift == true)
            {
                PhotoGiftObj = GameObject.Find("PhotoGift");
                PhotoGiftObj.GetComponent<AudioSource>().clip = VoiceAudioClip;
                //去掉视频礼品
                if (VideoGiftObj != null)
                {
                    Destroy(VideoGiftObj);
                }
            }
            else
            {
                // For a video gift, the video object is built and the model's PhotoGift is
                // destroyed.
                if (VideoGiftObj == null)
                {
                    print(VideoPath);
                    GetVideo(VideoPath);
                    PhotoGiftObj=GameObject.Find("PhotoGift");
                    if(PhotoGiftObj!=null)
                    {
                        Destroy(PhotoGiftObj);
                    }
                }
            }
            // Rebinds the text fields to the meshes inside the model, found by the names
            // "PersonNameText" and "GfitWordsText".
            PersonTextMesh = GameObject.Find("PersonNameText").GetComponent<TextMesh>();
            PersonTextMesh.text = PersonName;
            WordsTextMesh = GameObject.Find("GfitWordsText").GetComponent<TextMesh>();
            WordsTextMesh.text = Words;


        }

        // The girl or cat choice is applied again on each detection, so only one character is
        // active when the animators are gathered.
        if(giftData["modelType"].ToString()=="0")
        {
            print("girl");
            TargetCat.SetActive(false);
            TargetGirl.SetActive(true);
         
        }
        else
        {
            print("Cat");
            TargetCat.SetActive(true);
            TargetGirl.SetActive(false);
        }

        // Huishou is looked up once and hidden on each detection. Update shows it only during the
        // "finel" fade.
        if (huishouObj == null)
        {
            huishouObj = GameObject.Find("Huishou");
        }

        huishouObj.SetActive(false);


        // Liudongxiantiao is looked up once here, and Update hides it while a middle state plays.
        if (LiudongxiantiaoObj == null)
        {
            LiudongxiantiaoObj = GameObject.Find("Liudongxiantiao");
        }

        //加载模型
        if (_motionName == "isMoshu" &&MoshuModelobj == null)
        {
            if(giftData["modelType"].ToString()=="0")
            {
                MoshuModelobj = Instantiate(GirlMoshuobjPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                MoshuModelobj.transform.SetParent(Daoju.transform);
                MoshuModelobj.transform.localScale = new Vector3(1, 1, 1);
                // Girl and cat props use different rotations, scales and offsets under Daoju,
                // which are fitted to each model.
                MoshuModelobj.transform.localPosition = new Vector3(0.0736f, 0.526f, -0.1451f);
            }
            else
            {
                MoshuModelobj = Instantiate(CatMoshuobjPrefab, transform.position, Quaternion.Euler(-70, -180, 0)) as GameObject;
                MoshuModelobj.transform.SetParent(Daoju.transform);
                MoshuModelobj.transform.localScale = new Vector3(1.84f, 1.84f, 2.22f);
                MoshuModelobj.transform.localPosition = new Vector3(0.108f, 0.222f, -0.09f);
            }
            

            MoshuCardObj = Instantiate(MoshuCardObjPrefab, transform.position, Quaternion.Euler(0, 180, 0)) as GameObject;
            MoshuCardObj.transform.SetParent(Modelobj.transform);
            MoshuCardObj.transform.localScale = new Vector3(0.004048583f, 0.004048583f, 0.004048583f);
            MoshuCardObj.transform.localPosition = new Vector3(0f, 0, 0);
        }
        else if (_motionName == "isBirth" && Birthobj == null)
        {
            // The birthday prop sits at Daoju's origin with unit scale for both characters.
            if(giftData["modelType"].ToString()=="0")
            {
                Birthobj = Instantiate(GirlBirthobjPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Birthobj.transform.SetParent(Daoju.transform);
                Birthobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Birthobj.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                Birthobj = Instantiate(CatBirthobjPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Birthobj.transform.SetParent(Daoju.transform);
                Birthobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Birthobj.transform.localPosition = new Vector3(0, 0, 0);
            }
          
        }
        else if (_motionName == "isDrink" && Drinkobj == null)
        {
            if(giftData["modelType"].ToString()=="0")
            {
                Drinkobj = Instantiate(GirlDrinkobjPrefab, transform.position, Quaternion.Euler(-90, 0, 0)) as GameObject;
                Drinkobj.transform.SetParent(Daoju.transform);
                Drinkobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Drinkobj.transform.localPosition = new Vector3(0.204f, 0.362f, 0.137f);
            }
            else
            {
                Drinkobj = Instantiate(CatDrinkobjPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Drinkobj.transform.SetParent(Daoju.transform);
                Drinkobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Drinkobj.transform.localPosition = new Vector3(0, 0, 0);
            }
            // Because Drinkobj is built only once, WaitSeconds runs only after the first detection
            // of a drink scene.
            StartCoroutine(WaitSeconds());
        }else if(_motionName == "isMiss" && Huabanobj == null)
        {
            // The "Bip001 R Hand" and "Bip001 Head" bones are found by name. The Huaban prop is
            // attached to the first and the Aixin prop to the second.
            HandObj = GameObject.Find("Bip001 R Hand");
            MouseObj= GameObject.Find("Bip001 Head");
            if (giftData["modelType"].ToString() == "0")
            {
                Huabanobj = Instantiate(GirlHuabanPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Huabanobj.transform.SetParent(HandObj.transform);
                Huabanobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Huabanobj.transform.localPosition = new Vector3(0, 0, 0);


                Aixinobj = Instantiate(GirlAixinPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Aixinobj.transform.SetParent(MouseObj.transform);
                Aixinobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Aixinobj.transform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                Huabanobj = Instantiate(CatHuabanPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Huabanobj.transform.SetParent(HandObj.transform);
                Huabanobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Huabanobj.transform.localPosition = new Vector3(0, 0, 0);

                Aixinobj = Instantiate(CatAixinPrefab, transform.position, Quaternion.Euler(0, 0, 0)) as GameObject;
                Aixinobj.transform.SetParent(MouseObj.transform);
                Aixinobj.transform.localScale = new Vector3(1f, 1f, 1f);
                Aixinobj.transform.localPosition = new Vector3(0, 0, 0);
            }
        }

    }

    #endregion //PRIVATE_METHODS
}
