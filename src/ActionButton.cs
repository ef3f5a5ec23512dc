/*
 * Pulses the object: a chained tween scales the transform to power over half of time, then back to
 * scale 1 over the other half.
 */
using UnityEngine;

public class ActionButton : MonoBehaviour {

  public ActionButton() {}

  public void Jump(float power, float time) {
    GoTweenChain seq = new GoTweenChain();
    GoTweenConfig cfg1 = new GoTweenConfig().scale(power).setEaseType(GoEaseType.Linear);
    seq.append(Go.to(transform, time*0.5f, cfg1));
    GoTweenConfig cfg2 = new GoTweenConfig().scale(1.0f);
    seq.append(Go.to(transform, time*0.5f, cfg2));

    seq.play();
  }
}
