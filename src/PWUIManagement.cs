/*
 * Runs a password entry screen. Start wires three buttons, found by name, to OnClick, and Update
 * submits the input field as soon as it holds six characters. GetResponse sends the password to a
 * web service, waits about 10 seconds at most, and reads the JSON status through GetData. An
 * accepted reply is saved to PlayerPrefs and SplashScene is loaded; otherwise the tip image is
 * shown and the field is cleared. UIBack calls into Android Java to return to the main screen.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using UnityEngine.UI;
using System.Collections.Generic; 

public class PWUIManagement : MonoBehaviour
{
	private bool isRight = false;

	private GameObject myInputField;
	private GameObject TipRawImage; 
	private GameObject[] btnObjs;
	private string[] btnsName;

	// Use this for initialization WWW server response
	private string responsePW;
	WWW wwwPW;
	private IDictionary data; 
	private static Dictionary<string, int> aj;
	void Start ()
	{
		myInputField = GameObject.Find ("InputField"); 

		TipRawImage = GameObject.Find ("TipRawImage");

		//初始化按钮名字
		List<string> nameList = new List<string> ();
		nameList.Add ("TestRawImage");
		nameList.Add ("BackRawImage");
		nameList.Add ("XRawImage"); 
		// btnObj is declared inside the loop body, so each listener captures its own button. A
		// name that GameObject.Find cannot resolve makes GetComponent throw.
		foreach (string btnName in nameList) {
			GameObject btnObj = GameObject.Find (btnName); 
			Button btn = btnObj.GetComponent<Button> (); 
			//添加事件监听
			btn.onClick.AddListener (() => {
				OnClick (btnObj);
			}); 

		} 
			
	}

	public void OnClick (GameObject sender)
	{ 
		//if用于识别对应的按键名称，然后进入判断  
		switch (sender.name) {
		case "TestRawImage":
			Debug.Log ("TestRawImage");
			UITestDefualt ();
			break;
		case "BackRawImage":
			Debug.Log ("BackRawImage");
			UIBack ();
			break;
		case "XRawImage":
			Debug.Log ("XRawImage");
			UIRestPW ();
			break;
		default:
			Debug.Log ("none"); 
			break;
		}
	}
	 
	void Update ()
	{
		// The field is cleared right after submitting so the same six characters are not sent
		// again on the next frame.
		if (myInputField != null && myInputField.GetComponent<InputField> ().text.Length == 6) {
			PwFunction ();
			myInputField.GetComponent<InputField> ().text = string.Empty;
		} 
	}



	public void UIRestPW ()
	{ 
		myInputField.GetComponent<InputField> ().text = string.Empty;
	}

	public void UITestDefualt ()
	{ 
		// Submits a fixed six-character password through the same request path as typed input.
		StartCoroutine (GetResponse ("888888"));
	}

	public void UIBack ()
	{
		//goto Main Scene
		//home, Unity Activity is kill ,you Huawei Phone is not killProcess,But unity Onpause.
		AndroidJNI.AttachCurrentThread ();
		using (AndroidJavaClass jc= new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass utilClass = new AndroidJavaClass ("com.Fensabex.GiftMarkeyNew.TelteRaUtil");
				utilClass.CallStatic ("gotoMain");
			}
		}
	}

	void PwFunction ()
	{  
		StartCoroutine (GetResponse (myInputField.GetComponent<InputField> ().text));
	}

	IEnumerator GetResponse (string pwStr)
	{ 

		wwwPW = new WWW ("http://giftserver.example/Communication/GiftMarkey/BlessingHandler.ashx/blessing/show?password=" + pwStr + "&userId=3");
		//等待服务器返回结果
		float elapsedTime = 0.0f; 
		// On timeout isDone stays false, and the logged error text may be empty.
		while (!wwwPW.isDone) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime > 10.0f)
				break;
			yield return null;
		} 


		//获取返回的数据并与本地比较
		if (!wwwPW.isDone || !string.IsNullOrEmpty (wwwPW.error)) {
			Debug.LogError (string.Format ("Fail where! \n{0}", wwwPW.error));
		} else {
			responsePW = wwwPW.text;
			print (responsePW);
			if (GetData () == "true") {
				isRight = true;
				print ("right");
				PlayerPrefs.SetString ("responsePW", responsePW);
				Application.LoadLevel ("SplashScene");
			} else {
				isRight = false;
				RawImage tipImg = TipRawImage.GetComponent<RawImage> ();
				tipImg.enabled = true;
				print ("wrong");
				myInputField.GetComponent<InputField> ().text = string.Empty;
			} 
		}
	}

	string GetData ()
	{ 
		// An unparsable reply gives null and so "false". A missing status key makes ToString
		// throw. Only a status whose text is exactly "true" counts as accepted.
		data = (IDictionary)Json.Deserialize (responsePW);
		if (data != null) {
			print (data ["status"].ToString ());
			return data ["status"].ToString ();
		} else {
			return "false";
		}
	}

	string GetStatus ()
	{
		if (responsePW != null) {
			print ("111"); 
			if (data != null) {
				print (data ["status"].ToString ());
				return data ["status"].ToString ();
			} else {
				return "false";
			}
		} else {
			return "false";
		}
	}

	int Jiami (string data)
	{
		if (data.Length > 0) {
			char[] chs = data.ToCharArray ();
			string[] sqs = new string[chs.Length]; 
			sqs [0] = chs [0].ToString ();
			sqs [3] = chs [3].ToString ();
			sqs [5] = chs [5].ToString ();
			sqs [4] = chs [1].ToString ();
			sqs [1] = chs [2].ToString ();
			sqs [2] = chs [4].ToString ();

			int c = int.Parse (sqs [0]) * 100000;
			int d = (int.Parse (sqs [1]) - 6) * 10000;
			int e = (int.Parse (sqs [2]) - 2) * 1000;
			int f = (int.Parse (sqs [3]) - 3) * 100;
			int g = (int.Parse (sqs [4]) - 4) * 10;
			int h = (int.Parse (sqs [5]) - 1) * 1;
			int sum = c + d + e + f + g + h;

			print (sum);
			return sum;
		} else {
			return 0;
		}
	}
}
