/*
 * Runs the credits screen. Each activation darkens the background, jumps the scroll view to the
 * top, hides every god image at its home spot and restarts the coroutines. DoScroll waits 1.05 s,
 * starts the god cycle, then scrolls to the bottom at 80 content units per second. DoAGodScroll
 * shows two gods in turn, the second one mirrored, then starts itself again, so the cycle keeps
 * going until StopAllCoroutines or deactivation ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScroll : FullScreenMenu
{
    public ScrollRect scrollRect;
    /// <summary>
    /// Needs at least one image, because DoAGodScroll indexes from godPosition and wraps it by
    /// Length.
    /// </summary>
    public Image[] gods;
    /// <summary>
    /// Never reset, so a new activation continues the cycle where the last one stopped.
    /// </summary>
    int godPosition;
    /// <summary>
    /// Home positions are captured once, on the first activation, before any slide has moved them.
    /// </summary>
    Vector2[] godSpots;



    public override void OnActivate()
    {
        base.OnActivate();

        //darken background
        MenuSystem.instance.activeBackground.DarkenBackground();

        //start on top
        scrollRect.verticalNormalizedPosition = 1;

        //deactivate all gods
        if (godSpots == null)
        {
            godSpots = System.Array.ConvertAll(gods, g => g.rectTransform.anchoredPosition);
        }
        for(int i = 0; i < gods.Length; i++)
        {
            gods[i].gameObject.SetActive(false);
            // A god left mid-slide goes back to its own spot.
            gods[i].rectTransform.anchoredPosition = godSpots[i];
        }
        

        // Without this, each reactivation would add another scroll and another god cycle, both
        // fighting over the same images.
        StopAllCoroutines();
        //do scroll 
        StartCoroutine(DoScroll());
    }

    //lighten background on back button pressed
    public override void BackButtonPressed()
    {
        base.BackButtonPressed();

        MenuSystem.instance.activeBackground.LightenBackground();
    }


    IEnumerator DoScroll()
    {
        yield return new WaitForSeconds(1.05f);

        StartCoroutine(DoAGodScroll());
        //get height
        float height = scrollRect.content.rect.height;

        // Height is read after the wait; for example, a 2000-unit content scrolls for 2000 / 80 =
        // 25 s.
        Debug.Log("Interpreted height as " + height);

        //total time 
        float scrollTime = height / 80.0f;
        float timer = 0;

        while (timer < scrollTime)
        {
            timer += Time.deltaTime;

            // percent can exceed 1 on the final pass, and the assignment after the loop pins the
            // view back to exactly 0, the bottom.
            yield return null;

            //go down!
            float percent = timer / scrollTime;
            scrollRect.verticalNormalizedPosition = 1.0f - percent;
        }

        //Stay down
        scrollRect.verticalNormalizedPosition = 0.0f;
    }



    //do stuff to the god image
    IEnumerator DoAGodScroll()
    {
        //settings
        float fadeTime = 1.25f;
        // A god's offset from its spot goes 45 → 22.5 → −22.5 → −45 along its direction, over
        // 1.875 s, then 2.5 s, then 1.25 s.
        float slideDistance = 45;


        //get god
        Image god = gods[godPosition];
        god.color = new Color(1, 1, 1, 0);
        god.gameObject.SetActive(true);
        RectTransform rect = god.rectTransform;
        rect.localScale = new Vector3(1, 1, 1);
        Vector2 startPos = rect.anchoredPosition;


        float timer = 0;
        // Alpha uses timer / fadeTime, which Color.Lerp clamps, so the god is fully opaque after
        // 1.25 s while the slide still runs for 1.875 s.
        while(timer < (fadeTime * 1.5f))
        {
            timer += Time.deltaTime;

            yield return null;
            
            //how is it going
            god.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, timer / fadeTime);
            rect.anchoredPosition = startPos + Mathf.Lerp(slideDistance, (slideDistance / 2), (timer / (fadeTime * 1.5f))) * Vector2.right;
        }



        //stay at half way for 2 fades
        god.color = Color.white;

        timer = 0;
        while (timer < (fadeTime * 2.0f))
        {
            timer += Time.deltaTime;

            yield return null;

            //how is it going
            rect.anchoredPosition = startPos + Mathf.Lerp((slideDistance / 2), - (slideDistance / 2), (timer / (fadeTime * 2.0f))) * Vector2.right;
        }



        //end
        god.color = Color.white;

        timer = 0;
        while (timer < (fadeTime * 1))
        {
            timer += Time.deltaTime;

            yield return null;

            //how is it going
            god.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), timer / fadeTime);
            // Multiplying by Vector2.left flips the sign, so the god continues from −22.5 to −45
            // as it fades out.
            rect.anchoredPosition = startPos + Mathf.Lerp((slideDistance / 2), slideDistance, (timer / fadeTime)) * Vector2.left;
        }

        god.color = new Color(1, 1, 1, 0);
        god.gameObject.SetActive(false);

        // startPos is read from the current position, so restoring it stops the offset piling up
        // the next time this god is picked.
        rect.anchoredPosition = startPos;

        //wait a little
        yield return new WaitForSeconds(0.1f);

        //next one!
        godPosition += 1;
        godPosition %= gods.Length;
        
        
        
        
        
        
        
        
        //get god
        god = gods[godPosition];
        god.color = new Color(1, 1, 1, 0);
        god.gameObject.SetActive(true);
        rect = god.rectTransform;
        // The second god is mirrored and its offsets use Vector2.left, so it enters at −45 and
        // leaves at +45.
        rect.localScale = new Vector3(-1, 1, 1);
        startPos = rect.anchoredPosition;


        timer = 0;
        while (timer < (fadeTime * 1.5f))
        {
            timer += Time.deltaTime;

            yield return null;

            //how is it going
            god.color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, timer / fadeTime);
            rect.anchoredPosition = startPos + Mathf.Lerp(slideDistance, (slideDistance / 2), (timer / (fadeTime * 1.5f))) * Vector2.left;
        }



        //stay at half way for 2 fades
        god.color = Color.white;

        timer = 0;
        while (timer < (fadeTime * 2.0f))
        {
            timer += Time.deltaTime;

            yield return null;

            //how is it going
            rect.anchoredPosition = startPos + Mathf.Lerp((slideDistance / 2), -(slideDistance / 2), (timer / (fadeTime * 2.0f))) * Vector2.left;
        }

        //end
        god.color = Color.white;

        timer = 0;
        while (timer < (fadeTime * 1))
        {
            timer += Time.deltaTime;

            yield return null;

            //how is it going
            god.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), timer / fadeTime);
            rect.anchoredPosition = startPos + Mathf.Lerp((slideDistance / 2), slideDistance, (timer / fadeTime)) * Vector2.right;
        }

        god.color = new Color(1, 1, 1, 0);
        god.gameObject.SetActive(false);

        rect.anchoredPosition = startPos;

        //wait a little
        yield return new WaitForSeconds(0.1f);

        //next one!
        godPosition += 1;
        // With three gods, one pass shows god 0 and then god 1; the next pass shows god 2 and then
        // god 0 mirrored, so a god can appear on either side.
        godPosition %= gods.Length;



        // Each pass takes about 11.45 s: two gods of 5.625 s each plus two 0.1 s waits.
        StartCoroutine(DoAGodScroll());
    }



}
