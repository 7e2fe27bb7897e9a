/*
 * Plain data holder for one leaderboard row: name, long id and int score, all filled by the
 * constructor.
 */
using UnityEngine;

public class LeaderboardEntry {
    public string name;
    public long id;
    public int score;

    public LeaderboardEntry(string name, long id, int score) {
        this.name = name;
        this.id = id;
        this.score = score;
    }
}
