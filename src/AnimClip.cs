/// <summary>
/// Names animation clips, with None as the zero default; values follow declaration order, so
/// inserting an entry shifts every later value from GunFire through DisplayEmpty.
/// </summary>
public enum AnimClip
{
    None,
    GunFire,
    SecondIdle,
    SecondAppear,
    SecondEliminate,
    SecondDisappear,
    MatchMaleIdle,
    MatchFemaleIdle,
    MatchMakeLove,
    SecondMatchFrontIdle,
    SecondMatchFrontAppear,
    SecondMatchFrontEliminate,
    SecondMatchBackIdle,
    SecondMatchBackEliminate,
    AlmightyIdle,
    AlmightyAppear,
    CardDown_idle,
    CardDown_in,
    CardDown_out,
    CardDown_spin,
    CardUp_idle,
    CardUp_in,
    CardUp_out,
    CardUp_spin,
    DisplayEmpty,
}
