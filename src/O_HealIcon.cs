/*
 * Plays a one-second effect when enabled, shrinking to 0.8 scale, rising two units and fading out,
 * then deactivates itself; OnDisable restores full scale and opacity for reuse.
 */
using DG.Tweening;
using UnityEngine;

public class O_HealIcon : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        // A zero-duration fade sets alpha to fully opaque at once.
        spriteRenderer.DOFade(1, 0);
        transform.DOScale(0.8f, 1f);
        transform.DOMoveY(transform.position.y + 2, 1f);
        spriteRenderer.DOFade(0, 1f).OnComplete(() => gameObject.SetActive(false));
    }
    private void OnDisable()
    {
        transform.localScale = Vector3.one;
        spriteRenderer.DOFade(1, 0);
    }
}
