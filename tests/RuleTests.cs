// The rules, branches and error paths that the jobs rest on.
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class RuleTests : Play {
	[Fact]
	public void WrongPasswordShowsTheTipForTwoSecondsAndNoServerIsLogged() {
		Player.Open("PasswordScene");
		RawImage tip = Find("TipRawImage").GetComponent<RawImage>();
		Do("type 000000");
		// A wrong password shows the tip and empties the field. The tip is still up after 1.5 s
		// and gone after 2.3 s, which brackets its two seconds.
		Until(() => tip.enabled);
		Assert.Equal("", Object.FindObjectOfType<InputField>().text);
		Do("wait 1.5");
		Assert.True(tip.enabled);
		Do("wait 0.8");
		Assert.False(tip.enabled);
		IWebProxy server = HttpClient.DefaultProxy;
		// Every WWW download uses HttpClient's default proxy, so pointing it at local port 9 makes
		// the password check fail. The finally block restores the test server.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
		try {
			Do("type 444444");
			Until(() => Log.Contains("Fail where!"));
		} finally {
			HttpClient.DefaultProxy = server;
		}
		Assert.Equal("PasswordScene", Host.activeScene);
	}

	// Each scene id's trigger and prop, for the girl (modelType 0) and the cat, built once over a loss and a find;
	// the drink scene is FoundCardPlaysTheGift's.
	[Theory]
	[InlineData("111111", "newcat@stand", "Moshu", "CatMoshu", "daoju")]
	[InlineData("222222", "showgirl_stand", "Birth", "GirlBirth", "daoju")]
	[InlineData("333333", "newcat@stand", "Miss", "CatAixin", "Bip001 Head")]
	[InlineData("444444", "showgirl_stand", "Qiaqia", null, null)]
	public void SceneIdPicksTriggerAndProp(string password, string model, string state, string prop, string holder) {
		Scanner(password);
		// A loss and a second find must not build the model twice: each prop exists once under its
		// holder, and the 444444 scene has no prop at all.
		Do("found", "lost", "found");
		Assert.Equal(state, Find(model).GetComponent<Animator>().current);
		// When there is no prop, the holder is the name of an Animation under "daoju", and it is
		// expected to be null.
		Assert.Equal(holder, prop == null ? Find("daoju").GetComponentInChildren<Animation>()?.name : Find(prop).transform.parent.name);
		Assert.Equal(prop == null ? 0 : 1, Object.FindObjectsOfType<Transform>().Count(t => t.name == prop));
	}

	[Fact]
	public void VideoGiftTakesThePhotoGiftsPlace() {
		CloudRecoTrackableEventHandler gift = Scanner("222222");
		Do("found", "wait 0.1");
		// In the 222222 scene, the video gift is used and the photo gift is never built. The
		// video's path and thumbnail come from the server's reply.
		Assert.Null(Find("PhotoGift"));
		Assert.Equal("http://gift-server.example/upload/video1.mp4", gift.VideoGiftObj.GetComponent<VideoPlaybackBehaviour>().m_path);
		Assert.Equal("thumb1.png", gift.VideoMaterial.mainTexture.name);
		Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, gift.VideoGiftObj.GetComponent<VideoPlaybackBehaviour>().CurrentState);
	}

	[Fact]
	public void VideoPausesOnlyAfterASecondLost() {
		CloudRecoTrackableEventHandler gift = Scanner("222222");
		Do("found", "wait 0.1", "lost", "wait 0.5", "found");
		VideoPlaybackBehaviour video = gift.VideoGiftObj.GetComponent<VideoPlaybackBehaviour>();
		// A loss of 0.5 s followed by a find leaves the video playing, while a loss lasting 1.3 s
		// pauses it.
		Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, video.CurrentState);
		Do("lost", "wait 1.3");
		Assert.Equal(VideoPlayerHelper.MediaState.PAUSED, video.CurrentState);
	}

	[Fact]
	public void TapsWhilePausedPlayTheVoiceButNotTheButtonFrames() {
		CloudRecoTrackableEventHandler gift = Scanner("888888");
		Do("found", "tap showgirl_stand", "tap VoiceBtn", "wait 1.1");
		Assert.True(Find("PhotoGift").GetComponent<AudioSource>().isPlaying);
		// While the girl is paused, a tap on the voice plays it, but the music stays off and the
		// button keeps a texture outside its frames. A second tap on the girl resumes the
		// animation.
		Assert.False(Find("Mus").GetComponent<AudioSource>().isPlaying);
		Assert.DoesNotContain(gift.VoiceBtnMat.mainTexture, gift.VoiceBtnTexs);
		Do("tap showgirl_stand");
		Assert.True(gift.isAnimation);
	}
}
