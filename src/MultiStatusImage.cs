/*
 * Shows one of four sprites on the attached Image according to a status. SetStatus and SetSprites
 * only store values and raise a dirty flag. Update applies the sprite for the current status on
 * the next frame and clears the flag, so repeated calls within one frame cost a single assignment.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class MultiStatusImage : MonoBehaviour {
    [SerializeField]
    private Sprite start;

    [SerializeField]
    private Sprite book;

    [SerializeField]
    private Sprite reservation;

    [SerializeField]
    private Sprite playing;

    private Image image;

    private bool isDirty;

    private Status status;

    public Status State {
        get {
            return status;
        }
    }

    private void Awake() {
        image = gameObject.GetComponent<Image>();
    }

    public void SetStatus(Status status) {
        this.status = status;
        isDirty = true;
    }

    public void SetSprites(Sprite start, Sprite book, Sprite reservation, Sprite playing) {
        this.start = start;
        this.book = book;
        this.reservation = reservation;
        this.playing = playing;
        isDirty = true;
    }
    void Update() {
        if(isDirty) {
            // A status outside the four cases leaves the sprite unchanged but still clears the
            // flag.
            switch(status) {
                case Status.START:
                    image.sprite = start;
                    break;

                case Status.BOOK:
                    image.sprite = book;
                    break;

                case Status.RESERVATION:
                    image.sprite = reservation;
                    break;

                case Status.PLAYING:
                    image.sprite = playing;
                    break;
            }
            isDirty = false;
        }
    }

    public enum Status {
        START,
        BOOK,
        RESERVATION,
        PLAYING
    };
}
