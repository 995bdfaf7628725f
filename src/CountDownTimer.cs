/*
 * Runs a countdown coroutine that fills a radial image, shows the time as minutes and seconds, and
 * calls a callback when the time reaches zero. ChangeTime edits the shared time field while the
 * countdown runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CountDownTimer : MonoBehaviour
{
    public delegate void doAfter();
    private Image timer;
	private Image timerRed;
	private Animator bang;
    private float time;
	
	public void StartTimer(float second, doAfter func)
	{
		Image[] images = GetComponentsInChildren<Image>(true);
		// The indices follow GetComponentsInChildren order, including this object's own Image if
		// it has one.
		timer = images[2];
		timerRed = images[1];
		
		bang = GetComponentInChildren<Animator>(true);
		StartCoroutine( countDown(second, GetComponentInChildren<Text>(), func));
	}
    
    public void ChangeTime(float delta)
    {
        time += delta;
        if( delta < 0.0f )
        {
        	// Toggling the object off and on restarts its Animator, so a time penalty replays the
        	// bang effect.
        	bang.gameObject.SetActive( false );
        	bang.gameObject.SetActive( true );
        }
    }

    private IEnumerator countDown(float totalTime, Text text, doAfter func)
    {
        time = totalTime;
        while (time > 0)
        {
            timer.fillAmount = time / totalTime;
            // For example, 75.4 seconds shows as "1:15".
            text.text = string.Format("{0}:{1:00}", (int)time / 60, (int)time % 60);
			yield return null;
			// The red fill is copied after the yield, so it trails the main fill by one frame.
			timerRed.fillAmount = timer.fillAmount;
            time -= Time.deltaTime;
        }
        text.text = "0:00";
        timer.fillAmount = 0;
        func();
	}
}
