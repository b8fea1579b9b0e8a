using JJBAMod.Modules;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Registers all display text under a single key prefix.
    /// </summary>
    public static class DiavoloTokens
    {
        public static void Init()
        {
            // Every key below is the prefix plus a suffix, so body and skill definitions must use
            // the same full keys.
            string prefix = "TELTELIX_DIAVOLO_";

            string desc = "Diavolo, boss of Passione, and his stand King Crimson.";
            // Opens a colour tag that the last hint line closes; the hints must stay between them.
            desc += "<color=#CCD3E0>" + "\n" + "\n";
            desc += "< ! > King Crimson's punches lock on and fly to the enemy, so keep moving while it fights." + "\n" + "\n";
            desc += "< ! > Erase time to slip out of a fight unseen, then strike as it comes back: your hits always crit for a moment." + "\n" + "\n";
            desc += "< ! > Epitaph shows the next moment. Time it as a hit is coming and King Crimson answers from behind the attacker.</color>";

            Language.Add(prefix + "NAME", "Diavolo");
            Language.Add(prefix + "DESCRIPTION", desc);
            Language.Add(prefix + "SUBTITLE", "Boss of Passione");
            Language.Add(prefix + "LORE", "\"In this world, only the result remains!\"");

            Language.Add(prefix + "OUTRO_FLAVOR", "...and so he left, the eternal climax still his.");
            Language.Add(prefix + "OUTRO_FAILURE", "...and so he died, again, and will die again, forever.");

            Language.Add(prefix + "STAND_NAME", "KING CRIMSON");

            //skins
            Language.Add(prefix + "DEFAULT_SKIN_NAME", "Default");
            Language.Add(prefix + "COLOR1_SKIN_NAME", "Colour 2");
            Language.Add(prefix + "COLOR2_SKIN_NAME", "Colour 3");
            Language.Add(prefix + "COLOR3_SKIN_NAME", "Colour 4");

            //passive
            Language.Add(prefix + "PASSIVE_NAME", "Stand: King Crimson");
            Language.Add(prefix + "PASSIVE_DESCRIPTION", "King Crimson's attacks spend its <style=cIsUtility>stand meter</style>. While it's out, it takes <style=cIsHealing>half the damage</style> aimed at Diavolo. If the meter runs dry, the stand <style=cDeath>breaks</style>.");

            //primary
            Language.Add(prefix + "PRIMARY_PUNCH_NAME", "King Crimson");
            // Numbers are literals here, so changing a skill's real values does not update this
            // text.
            Language.Add(prefix + "PRIMARY_PUNCH_DESCRIPTION", string.Format("<style=cIsUtility>Agile.</style>" + "<style=cIsUtility>Lock on</style> to an enemy within {0}m. King Crimson <style=cIsUtility>dashes</style> to it and strikes for <style=cIsDamage>{1}% damage</style>. Without his stand, Diavolo punches for <style=cIsDamage>{2}% damage</style>.",
                15f,
                280f,
                120.00001f));

            //secondary
            Language.Add(prefix + "SECONDARY_SMASH_NAME", "Crimson Smash");
            Language.Add(prefix + "SECONDARY_SMASH_DESCRIPTION", string.Format("King Crimson smashes the ground in front of you, hitting everything within {0}m for <style=cIsDamage>{1}% damage</style> and throwing it into the air.",
                7f,
                450f));

            //utility
            Language.Add(prefix + "UTILITY_ERASE_NAME", "Time Erase");
            // Placeholders run in order: duration, speed bonus, target count, damage, crit window.
            Language.Add(prefix + "UTILITY_ERASE_DESCRIPTION", string.Format("<style=cIsUtility>Erase time</style> for {0} seconds. You are <style=cIsUtility>invisible</style>, <style=cIsUtility>untouchable</style> and <style=cIsUtility>{1}% faster</style>, enemies lose track of you and their projectiles near you are <style=cIsUtility>erased</style>. When time resumes, King Crimson strikes the {2} nearest enemies for <style=cIsDamage>{3}% damage</style>, and for {4} seconds every hit is <style=cIsDamage>critical</style>.",
                2.5f,
                60.000004f,
                3,
                600f,
                2f));


            //special
            Language.Add(prefix + "SPECIAL_DONUT_NAME", "Fist Through the Heart");
            Language.Add(prefix + "SPECIAL_DONUT_DESCRIPTION", string.Format("King Crimson drives its arm through the locked-on enemy for <style=cIsDamage>{0}% damage</style>, <style=cIsDamage>stunning</style> it and leaving it <style=cIsHealth>bleeding</style>.",
                900f));

            //stand special
            Language.Add(prefix + "STANDSPECIAL_NAME", "Epitaph");
            Language.Add(prefix + "STANDSPECIAL_DESCRIPTION", string.Format("<style=cIsUtility>Stand special.</style> See the next {0} seconds. The first hit that would land on you is <style=cIsUtility>erased</style>, and you appear <style=cIsUtility>behind</style> the attacker as King Crimson strikes for <style=cIsDamage>{1}% damage</style> and <style=cIsDamage>stuns</style>.",
                1.2f,
                800f));

            //ultimate
            Language.Add(prefix + "ULTIMATE_NAME", "KING CRIMSON");
            // Placeholders: radius, damage, lingering duration, meter cost.
            Language.Add(prefix + "ULTIMATE_DESCRIPTION", string.Format("<style=cIsUtility>Ultimate.</style> Time is erased. Everything within {0}m is held still, then King Crimson strikes each of them for <style=cIsDamage>{1}% damage</style>, leaving them <style=cIsHealth>bleeding</style>. Time then stays erased around you for {2} seconds. Costs {3} stand meter.",
                30f,
                1800f,
                5f,
                50f));

            Language.Add(prefix + "ULTIMATE_TITLE", "KING CRIMSON");
            Language.Add(prefix + "ERASED_LABEL", "TIME ERASED");
        }
    }
}
