/*
 * Shows a status line on the attached TextMesh, optionally followed by one to three animated dots.
 * SetText acts only when the text differs from the last plain text it set. It then stops any
 * running dot coroutine, writes the plain text and moves the label left by half its rendered width
 * plus a margin. If asked, it starts RunDots, which appends the DotsRunner suffix every frame.
 * Awake must run before SetText, because Awake caches the TextMesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class PreloaderLoadingLabel : MonoBehaviour
{
    private TextMesh m_TextMesh;
    private string m_LastTextMeshTextWithoutDots;
    /// <summary>
    /// Kept so that StopCoroutine receives the same enumerator instance that StartCoroutine was
    /// given.
    /// </summary>
    private IEnumerator m_CurrentDotsRunnerCoroutine;

    /// <summary>
    /// Cycles a suffix through "", ".", "..", "..." and back, advancing one step each time more
    /// than 0.3 seconds of frame time has built up.
    /// </summary>
    private class DotsRunner
    {
        private const string NoDots = "";
        private const string OneDot = ".";
        private const string TwoDots = "..";
        private const string ThreeDots = "...";
        private const float TimeBetweenDots = 0.3f;

        private string m_CurrentString = string.Empty;
        private float m_Timer;

        public void Update()
        {
            m_Timer += Time.deltaTime;
            if (m_Timer > TimeBetweenDots)
            {
                // Resetting to zero drops any leftover time, so each step takes at least 0.3
                // seconds plus part of a frame.
                m_Timer = 0;
                switch (m_CurrentString)
                {
                    case NoDots:
                        m_CurrentString = OneDot;
                        break;

                    case OneDot:
                        m_CurrentString = TwoDots;
                        break;

                    case TwoDots:
                        m_CurrentString = ThreeDots;
                        break;

                    case ThreeDots:
                        m_CurrentString = NoDots;
                        break;
                }
            }
        }

        public string GetCurrentString()
        {
            return m_CurrentString;
        }
    }

    void Awake()
    {
        m_TextMesh = gameObject.GetComponent<TextMesh>();
    }

    public void SetText(string text, bool runDots = false)
    {
        // The check compares against the text without dots, so calling again with the same text
        // but a different runDots does nothing.
        if (m_LastTextMeshTextWithoutDots != text)
        {
            if (m_CurrentDotsRunnerCoroutine != null)
            {
                StopCoroutine(m_CurrentDotsRunnerCoroutine);
                m_CurrentDotsRunnerCoroutine = null;
            }

            m_LastTextMeshTextWithoutDots = text;
            // Set the default state when no running dots.
            m_TextMesh.text = text;
            var bounds = m_TextMesh.GetComponent<Renderer>().bounds;
            // Example: a rendered width of 200 gives x = -125, or -150 when dots will run.
            m_TextMesh.transform.position = new Vector3
            {
                x = -(bounds.size.x / 2.0f) - 25f - (runDots ? 25f : 0f),
                y = m_TextMesh.transform.position.y,
                z = m_TextMesh.transform.position.z
            };

            if (runDots)
            {
                m_CurrentDotsRunnerCoroutine = RunDots(text);
                StartCoroutine(m_CurrentDotsRunnerCoroutine);
            }
        }
    }

    public void SetColor(Color color)
    {
        m_TextMesh.color = color;
    }

    private IEnumerator RunDots(string text)
    {
        var dots = new DotsRunner();

        while (true)
        {
            // The suffix is written before Update, so the first frame shows the text with no dots;
            // the loop never ends by itself and is stopped only through SetText.
            m_TextMesh.text = text + dots.GetCurrentString();
            dots.Update();
            yield return null;
        }
    }
}
