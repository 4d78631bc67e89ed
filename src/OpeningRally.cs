/*
 * Rally panel of the opening. Start loads its background texture. A click clears the slots, plays
 * the attack sound, frees the texture, removes the panel and starts board action 2.
 */
using UnityEngine;

public class OpeningRally : MonoBehaviour
{
    public OpeningRallySlotContainer orsc;
    public UITexture tex;

    public void OnClick()
    {
        orsc.Clear();

        AudioManager.Instance.PlaySound("sfx_intro_attack", false);
        BuilderFactory.Instance.Release(tex);
        GameObject.Destroy(gameObject);
        OpeningCinematicManager.Instance.board.PlayAction(2);
    }


    public void Start()
    {
        BuilderFactory.Instance.Build(tex, "Texture/Daily_reward/tiles_monstercamp2", null);
    }
}
