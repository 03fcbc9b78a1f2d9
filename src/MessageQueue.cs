/*
 * Shows text messages one at a time through an animated UI element. Enqueue adds a message,
 * dropping empty text or durations at or below zero. Update starts a coroutine for the next queued
 * message; the coroutine sets the text, fires the On trigger, waits, then fires Off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageQueue : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Text text;

    private Queue<Message> queue = new Queue<Message>();

    private void Update()
    {
        if (queue.Count > 0)
        {
            // A message is dequeued only while animator layer 0 is in the MessageIdle state, so
            // queued messages wait during any other state.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle"))
            {
                StartCoroutine(ShowMessage(queue.Dequeue()));
            }
        }
    }

    private IEnumerator ShowMessage(Message message)
    {
        text.text = message.text;
        animator.SetTrigger("On");
        // WaitForSeconds uses scaled time, so changing Time.timeScale stretches or shortens the
        // display.
        yield return new WaitForSeconds(message.duration);
        animator.SetTrigger("Off");
    }

    public void Enqueue(string messageText, float messageDuration)
    {
        if (string.IsNullOrEmpty(messageText) || messageDuration <= 0)
        {
            return;
        }

        queue.Enqueue(new Message(messageText, messageDuration));
    }

    public struct Message
    {
        public string text;
        public float duration;

        public Message(string text, float duration)
        {
            this.text = text;
            this.duration = duration;
        }
    }
}
