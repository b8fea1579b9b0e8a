/*
 * Adds the survivor's display text to the language table: name, description, lore, outro lines,
 * skin names, and a name and description for each skill, each keyed by the shared prefix plus a
 * suffix. The text uses the game's rich text tags, a color tag and style names such as cIsDamage,
 * to highlight key words.
 */
using JJBAMod.Modules;

namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloTokens
    {
        public static void Init()
        {
            // Every key is this prefix plus a suffix, such as "TELTELIX_DIAVOLO_NAME". Code that
            // looks up these tokens must build the same string.
            string prefix = DiavoloSurvivor.DIAVOLO_PREFIX;
            // A blank line separates each hint, and the color tag opened after the first sentence
            // wraps all three hints.
            string description = "Diavolo, boss of Passione, and his stand King Crimson.<color=#CCD3E0>\n\n"
                + "< ! > King Crimson's punches lock on and fly to the enemy, so keep moving while it fights.\n\n"
                + "< ! > Erase time to slip out of a fight unseen, then strike as it comes back: your hits always crit for a moment.\n\n"
                + "< ! > Epitaph shows the next moment. Time it as a hit is coming and King Crimson answers from behind the attacker.</color>";

            Language.Add(prefix + "NAME", "Diavolo");
            Language.Add(prefix + "DESCRIPTION", description);
            Language.Add(prefix + "SUBTITLE", "Boss of Passione");
            Language.Add(prefix + "LORE",
                "\"In this world, only the result remains!\"");

            // OUTRO_FLAVOR and OUTRO_FAILURE hold the two ending lines.
            Language.Add(prefix + "OUTRO_FLAVOR", "...and so he left, the eternal climax still his.");
            Language.Add(prefix + "OUTRO_FAILURE", "...and so he died, again, and will die again, forever.");

            // stand
            Language.Add(prefix + "STAND_NAME", "KING CRIMSON");
            // Four skin names: the default and three colour variants, shown as Colour 2 to Colour
            // 4.
            Language.Add(prefix + "DEFAULT_SKIN_NAME", "Default");
            Language.Add(prefix + "COLOR1_SKIN_NAME", "Colour 2");
            Language.Add(prefix + "COLOR2_SKIN_NAME", "Colour 3");
            Language.Add(prefix + "COLOR3_SKIN_NAME", "Colour 4");
            Language.Add(prefix + "PASSIVE_NAME", "Stand: King Crimson");
            Language.Add(prefix + "PASSIVE_DESCRIPTION",
                "King Crimson's attacks spend its <style=cIsUtility>stand meter</style>. While it's out, it takes <style=cIsHealing>half the damage</style> aimed at Diavolo. If the meter runs dry, the stand <style=cDeath>breaks</style>.");

            // primary
            Language.Add(prefix + "PRIMARY_PUNCH_NAME", "King Crimson");
            // The numbers and effects in these descriptions are literal text; nothing here reads
            // the skills' real values, so changing a skill's numbers elsewhere leaves this text as
            // it was.
            Language.Add(prefix + "PRIMARY_PUNCH_DESCRIPTION",
                "<style=cIsUtility>Agile.</style>" +
                "<style=cIsUtility>Lock on</style> to an enemy within 15m. " +
                "King Crimson <style=cIsUtility>dashes</style> to it and strikes for <style=cIsDamage>280% damage</style>. " +
                "Without his stand, Diavolo punches for <style=cIsDamage>120% damage</style>.");

            // secondary
            Language.Add(prefix + "SECONDARY_SMASH_NAME", "Crimson Smash");
            Language.Add(prefix + "SECONDARY_SMASH_DESCRIPTION",
                "King Crimson smashes the ground in front of you, hitting everything within 7m for " +
                "<style=cIsDamage>450% damage</style> and throwing it into the air.");
            Language.Add(prefix + "SECONDARY_BLOOD_NAME", "Blood Throw");
            // Describes a two-press skill: the first press throws and marks for 6s, and a second
            // press uses that mark.
            Language.Add(prefix + "SECONDARY_BLOOD_DESCRIPTION",
                "Flick your blood forward for <style=cIsDamage>200% damage</style>, <style=cIsUtility>marking</style> what it hits " +
                "for 6s. Press again to <style=cIsUtility>appear behind</style> the marked enemy as King Crimson " +
                "strikes for <style=cIsDamage>700% damage</style> and <style=cIsDamage>stuns</style>.");

            // utility
            Language.Add(prefix + "UTILITY_ERASE_NAME", "Time Erase");
            Language.Add(prefix + "UTILITY_ERASE_DESCRIPTION",
                "<style=cIsUtility>Erase time</style> for 2.5 seconds. You are <style=cIsUtility>invisible</style>, " +
                "<style=cIsUtility>untouchable</style> and <style=cIsUtility>60% faster</style>, enemies lose track of you and their projectiles near you are <style=cIsUtility>erased</style>. " +
                "When time resumes, King Crimson strikes the 3 nearest enemies for <style=cIsDamage>600% damage</style>, " +
                "and for 2 seconds every hit is <style=cIsDamage>critical</style>.");

            // special
            Language.Add(prefix + "SPECIAL_DONUT_NAME", "Fist Through the Heart");
            Language.Add(prefix + "SPECIAL_DONUT_DESCRIPTION",
                "King Crimson drives its arm through the locked-on enemy for <style=cIsDamage>900% damage</style>, " +
                "<style=cIsDamage>stunning</style> it and leaving it <style=cIsHealth>bleeding</style>.");

            // standspecial
            Language.Add(prefix + "STANDSPECIAL_NAME", "Epitaph");
            Language.Add(prefix + "STANDSPECIAL_DESCRIPTION",
                "<style=cIsUtility>Stand special.</style> See the next 1.2 seconds. The first hit that would land on you is " +
                "<style=cIsUtility>erased</style>, and you appear <style=cIsUtility>behind</style> the attacker as King Crimson strikes for " +
                "<style=cIsDamage>800% damage</style> and <style=cIsDamage>stuns</style>.");

            // ultimate
            Language.Add(prefix + "ULTIMATE_NAME", "KING CRIMSON");
            // The cost of 50 stand meter appears only in this text.
            Language.Add(prefix + "ULTIMATE_DESCRIPTION",
                "<style=cIsUtility>Ultimate.</style> Time is erased. Everything within 30m is held still, then King Crimson strikes each of them " +
                "for <style=cIsDamage>1800% damage</style>, leaving them <style=cIsHealth>bleeding</style>. " +
                "Time then stays erased around you for 5 seconds. Costs 50 stand meter.");

            // Two short all-caps strings kept apart from the skill entries.
            Language.Add(prefix + "ULTIMATE_TITLE", "KING CRIMSON");
            Language.Add(prefix + "ERASED_LABEL", "TIME ERASED");
        }
    }
}
